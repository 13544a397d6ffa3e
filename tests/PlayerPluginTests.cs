using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using mValneLix.Core;
using Xunit;

namespace mValneLix.Tests
{
    public class PlayerPluginTests : IDisposable
    {
        private const string Artist = "A-ha";
        private const string Title = "Take On Me";
        /// <summary>
        /// The iTunes and VLC plug-ins are expected to report only the file name from this path;
        /// the Winamp plug-in reports the whole path.
        /// </summary>
        private const string File = "/music/A-ha - Take On Me.mp3";

        private readonly Form _syncObject = new Form();
        private readonly List<TrackInfo> _reported = new List<TrackInfo>();
        private IPlayerSupportPlugin _plugin;

        public PlayerPluginTests()
        {
            // Creates the window handle without showing the form.
            _syncObject.CreateControl();
        }

        public void Dispose()
        {
            _plugin.Dispose();
            _syncObject.Dispose();
        }

        /// <summary>
        /// Loads the plug-in as mValneLix does and starts it with a window as its synchronizing object.
        /// </summary>
        private void StartPlugin(string name)
        {
            _plugin = PluginManager.LoadPlugins<IPlayerSupportPlugin>(TestPaths.Plugins, "*.dll").Values.Single(p => p.Name == name);
            // Each report is copied when the event fires, so later changes to the same event
            // object cannot alter what was recorded.
            _plugin.OnTrackChanged += (sender, e) => _reported.Add(new TrackInfo { Artist = ((TrackInfo)e).Artist, Title = ((TrackInfo)e).Title, FileName = ((TrackInfo)e).FileName, Player = ((TrackInfo)e).Player });
            _plugin.Init(_syncObject);
        }

        /// <summary>
        /// While the player plays, the plug-in reports its track once, with its file name, as the ticks go on; once it stops, nothing plays.
        /// </summary>
        private void AssertReportedOnceWhilePlaying(int seconds, string fileName, Action stopPlaying)
        {
            try
            {
                Assert.True(TestPaths.WaitFor(() => _reported.Count > 0, seconds), "no track reported");
                // The condition is never true, so this is a plain three-second pause that lets
                // more ticks pass, and Assert.Single can catch a repeated report.
                TestPaths.WaitFor(() => false, 3);
                TrackInfo track = Assert.Single(_reported);
                Assert.Equal(Artist, track.Artist);
                Assert.Equal(Title, track.Title);
                Assert.Equal(fileName, track.FileName);
                Assert.Equal(_plugin.Name, track.Player);
                Assert.True(_plugin.IsPlaying());
            }
            finally
            {
                stopPlaying();
            }
            // Checked with no wait after stopping, so the test expects IsPlaying to reflect the
            // player at the moment of the call.
            Assert.False(_plugin.IsPlaying());
        }

        [Fact]
        public void iTunesPluginConnectsToRunningiTunesAndReportsItsTrack()
        {
            StartPlugin("iTunes");
            Assert.False(_plugin.IsPlaying());

            Process iTunes = TestPaths.StartStub("iTunes", Artist, Title, File);
            // The monitor timer connects every ten seconds.
            AssertReportedOnceWhilePlaying(20, "A-ha - Take On Me.mp3", () => TestPaths.Stop(iTunes));
        }

        [Fact]
        public void VlcPluginReadsTheNowPlayingPage()
        {
            StartPlugin("VLC");
            Process vlc = TestPaths.StartStub("vlc");
            try
            {
                Assert.True(TestPaths.WaitFor(() => { try { return new WebClient().DownloadString("http://localhost:8080/gs_now_playing.html") == " -  | "; } catch (WebException) { return false; } }, 10));
                Assert.False(_plugin.IsPlaying());
                TestPaths.WaitFor(() => false, 2);
                // Two seconds with nothing playing must produce no report.
                Assert.Empty(_reported);
            }
            finally
            {
                TestPaths.Stop(vlc);
            }

            vlc = TestPaths.StartStub("vlc", Artist, Title, File);
            AssertReportedOnceWhilePlaying(10, "A-ha - Take On Me.mp3", () => TestPaths.Stop(vlc));
        }

        [Fact]
        public void WinampPluginReportsWhatWinampPlays()
        {
            string playing = Path.Combine(Path.GetTempPath(), "Winamp.txt");
            StartPlugin("Winamp");
            Assert.False(_plugin.IsPlaying());

            System.IO.File.WriteAllLines(playing, new[] { Artist, Title, File });
            // The Winamp plug-in reports the file exactly as written, so the whole path is
            // expected.
            AssertReportedOnceWhilePlaying(10, File, () => System.IO.File.Delete(playing));
        }
    }
}
