/*
 * Runs the built SetupHelper.exe under Mono against a throwaway VLC configuration. Checks that it
 * writes the now-playing page template into its working directory and turns on VLC's oldhttp
 * interface in vlcrc.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace mValneLix.Tests
{
    public class SetupHelperTests
    {
        /// <summary>
        /// A commented-out setting is replaced, an existing interface gets oldhttp appended after a
        /// colon, and a setting that is already oldhttp stays unchanged.
        /// </summary>
        [Theory]
        [InlineData("#extraintf=", "extraintf=oldhttp")]
        [InlineData("extraintf=http", "extraintf=http:oldhttp")]
        [InlineData("extraintf=oldhttp", "extraintf=oldhttp")]
        public void WritesThePageAndTurnsOnTheOldHttpInterface(string line, string expected)
        {
            string appData = TestPaths.NewFolder();
            string work = TestPaths.NewFolder();
            string vlcrc = Path.Combine(appData, "vlc", "vlcrc");
            Directory.CreateDirectory(Path.GetDirectoryName(vlcrc));
            File.WriteAllLines(vlcrc, new[] { "[core]", line, "#volume=256" });

            // As its users run it: under Mono, with its application data in $XDG_CONFIG_HOME.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(TestPaths.Root, "SetupHelper", "bin", TestPaths.Configuration, "net48", "SetupHelper.exe") + "\"");
            start.UseShellExecute = false;
            start.WorkingDirectory = work;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = appData;
            // With the value all, Mono maps Windows-style separators and mismatched letter case in
            // file paths.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process setupHelper = Process.Start(start))
            {
                setupHelper.WaitForExit();
                Assert.Equal(0, setupHelper.ExitCode);
            }

            Assert.StartsWith("<vlc id=\"value\" param1=\"'ARTIST' vlc_get_meta\"/> - ", File.ReadAllText(Path.Combine(work, "gs_now_playing.html")));
            // The lines around the changed one must stay unchanged and in their order.
            Assert.Equal(new[] { "[core]", expected, "#volume=256" }, File.ReadAllLines(vlcrc));
        }
    }
}
