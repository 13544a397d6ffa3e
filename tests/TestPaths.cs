using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share the process's environment (the application-data folder) and the players' stand-ins.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mValneLix.Tests
{
    /// <summary>
    /// Where the build put what the tests run (the tests live in tests/bin/Configuration/net48), and how they run it.
    /// </summary>
    static class TestPaths
    {
        public static readonly string Configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
        public static readonly string Plugins = Path.Combine(Root, "mValneLix", "bin", Configuration, "net48", "Plugins");

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "mValneLixTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Starts a stand-in program of stubs/ by its launcher, so that its process has the stand-in's name.
        /// </summary>
        public static Process StartStub(string name, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo(Path.Combine(Root, "stubs", name, "bin", Configuration, "net10.0", name));
            start.Arguments = string.Join(" ", args.Select(a => "\"" + a + "\""));
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            return Process.Start(start);
        }

        /// <summary>
        /// Ends a stand-in as Ctrl+C or a shutdown would (SIGTERM), so that it cleans up after itself.
        /// </summary>
        public static void Stop(Process stub)
        {
            Process.Start("kill", stub.Id.ToString()).WaitForExit();
            stub.WaitForExit();
        }

        /// <summary>
        /// Runs this thread's window messages, which the plug-ins' timers post their ticks to, until the condition holds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return condition();
        }
    }
}
