/*
 * Writes a VLC HTTP template page into the "http" folder of VLC's install location, then turns on
 * VLC's old HTTP interface in the current user's vlcrc file. Main runs the two steps in order, and
 * they share no state. The page prints artist and title metadata and the URI of the current
 * playlist entry.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace SetupHelper
{
    class Program
    {
        static void Main(string[] args)
        {
            CreateVLCWebPage();
            EnableHttpInterface();
        }

        static void CreateVLCWebPage()
        {
            var content = @"<vlc id=""value"" param1=""'ARTIST' vlc_get_meta""/> - <vlc id=""value"" param1=""'TITLE' vlc_get_meta""/> | <vlc id=""foreach"" param1=""pl"" param2=""playlist"" /><vlc id=""if"" param1=""pl.current"" /><vlc id=""value"" param1=""pl.uri"" /><vlc id=""end"" /><vlc id=""end"" />";
            var installationPath = string.Empty;
            // If the uninstall key or its InstallLocation value is missing, the path stays empty
            // and the page is written to the working directory.
            var subKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall\VLC media player");
            if (subKey != null)
                installationPath = (string) subKey.GetValue("InstallLocation");
            if (!string.IsNullOrEmpty(installationPath))
                installationPath = Path.Combine(installationPath, "http");
            File.WriteAllText(Path.Combine(installationPath, "gs_now_playing.html"), content, Encoding.UTF8);
        }

        static void EnableHttpInterface()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var rcFile = Path.Combine(appDataPath, @"vlc\vlcrc");
            
            // Without a vlcrc file, nothing is changed.
            if (File.Exists(rcFile))
            {
                var contents = File.ReadAllLines(rcFile);

                // The file is left untouched if the interface is already enabled.
                foreach (var line in contents)
                    if (line.Trim() == "extraintf=oldhttp") return;

                for (var i = 0; i < contents.Length; i++)
                {
                    // The first choice is to replace the commented default line.
                    if (contents[i].Trim() == "#extraintf=")
                    {
                        contents[i] = "extraintf=oldhttp";
                        File.WriteAllLines(rcFile, contents);
                        return;
                    }
                }

                for (var i = 0; i < contents.Length; i++)
                {
                    // Otherwise append to the first extraintf line, so "extraintf=rc" becomes
                    // "extraintf=rc:oldhttp". A line already mentioning oldhttp stops the search
                    // without writing.
                    if (contents[i].Trim().StartsWith("extraintf="))
                    {
                        if(contents[i].Contains("oldhttp")) break;

                        contents[i] = string.Format("{0}:oldhttp", contents[i]);
                        File.WriteAllLines(rcFile, contents);
                        return;
                    }
                }
            }
        }
    }
}
