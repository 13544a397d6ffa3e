// Stand-in for WinampFrontEndLib: it reports what the stand-in Winamp plays, read from Winamp.txt in the
// temp folder: artist, title and file path, one a line. Without that file nothing plays.
using System.IO;

namespace WinampFrontEndLib
{
    public static class WinampLib
    {
        private static string[] ReadPlaying()
        {
            string playing = Path.Combine(Path.GetTempPath(), "Winamp.txt");
            return File.Exists(playing) ? File.ReadAllLines(playing) : null;
        }

        public static int GetPlaybackStatus()
        {
            return ReadPlaying() == null ? 0 : 1;
        }

        public static string GetCurrentSongTitle()
        {
            string[] lines = ReadPlaying();
            return lines == null ? string.Empty : lines[0] + " - " + lines[1];
        }

        public static string GetCurrentFileName()
        {
            string[] lines = ReadPlaying();
            return lines == null ? string.Empty : lines[2];
        }
    }
}
