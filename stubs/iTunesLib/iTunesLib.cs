// Stand-in for iTunes' COM type library (iTunesLib): it reports the track that the stand-in iTunes
// (stubs/iTunes) plays, read from iTunes.txt in the temp folder: artist, title and file path, one a line.
// Without that file iTunes is stopped and has no current track.
using System.IO;

namespace iTunesLib
{
    public enum ITPlayerState
    {
        ITPlayerStateStopped,
        ITPlayerStatePlaying
    }

    public enum ITTrackKind
    {
        ITTrackKindUnknown,
        ITTrackKindFile
    }

    public interface IITTrack
    {
        string Artist { get; }
        string Name { get; }
        ITTrackKind Kind { get; }
    }

    public interface IITFileOrCDTrack : IITTrack
    {
        string Location { get; }
    }

    public class iTunesAppClass
    {
        public ITPlayerState PlayerState
        {
            get { return CurrentTrack != null ? ITPlayerState.ITPlayerStatePlaying : ITPlayerState.ITPlayerStateStopped; }
        }

        public IITTrack CurrentTrack
        {
            get
            {
                string playing = Path.Combine(Path.GetTempPath(), "iTunes.txt");
                if (!File.Exists(playing))
                    return null;
                string[] lines = File.ReadAllLines(playing);
                return new FileTrack { Artist = lines[0], Name = lines[1], Location = lines[2] };
            }
        }

        private class FileTrack : IITFileOrCDTrack
        {
            public string Artist { get; set; }
            public string Name { get; set; }
            public string Location { get; set; }
            public ITTrackKind Kind { get { return ITTrackKind.ITTrackKindFile; } }
        }
    }
}
