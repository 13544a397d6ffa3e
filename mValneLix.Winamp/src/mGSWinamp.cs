/*
 * Polls Winamp once a second and tells subscribers when the playing track changes. The constructor
 * creates an idle timer and an empty track. Init attaches the tick handler, starts the timer and
 * ties its ticks to the given control. Each tick reads the current title and splits it into artist
 * and song. When that pair differs from the last one reported, the tick builds a new Track and
 * raises OnTrackChanged with it. Dispose stops and releases the timer.
 */
using System;
using System.Windows.Forms;
using System.Timers;
using WinampFrontEndLib;
using mValneLix.Core;

namespace mValneLix.Winamp
{
    public class mGSWinamp : IPlayerSupportPlugin, IDisposable
    {
        private const string _name = "Winamp";
        /// <summary>
        /// Starts as the empty TrackInfo made by the constructor and is replaced on each detected
        /// change.
        /// </summary>
        private TrackInfo _track = null;
        public TrackInfo Track
        {
            get { return _track; }
            set { _track = value; }
        }

        public event EventHandler OnTrackChanged;

        public string Name
        {
            get { return _name; }
        }

        private bool disposed = false;
        /// <summary>
        /// Last artist and title reported, both empty at first; each tick compares against them so
        /// the event fires once per change, not once per second.
        /// </summary>
        private string winampPreviousArtist = string.Empty;
        private string winampPreviousTitle = string.Empty;
        private System.Timers.Timer _updateTimer = null;

        public mGSWinamp()
        {
            _updateTimer = new System.Timers.Timer();
            Track = new TrackInfo();
        }

        public void Init(Control syncObject)
        {
            _updateTimer.Elapsed += new ElapsedEventHandler(_updateTimer_Elapsed);
            _updateTimer.Interval = 1000;
            _updateTimer.Enabled = true;
            _updateTimer.Start();
            // With a synchronizing object set, Elapsed is raised through that control, so the
            // handler and any subscribers run on its thread.
            _updateTimer.SynchronizingObject = syncObject;
        }

        public bool IsPlaying()
        {
            bool isPlaying = false;
            // Any nonzero status counts as playing; only zero gives false.
            if (WinampLib.GetPlaybackStatus() != 0)
            {
                isPlaying = true;
            }
            return isPlaying;
        }

        private void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string title = WinampLib.GetCurrentSongTitle();
            if (!String.IsNullOrEmpty(title))
            {
                // A title like "Artist - Song" splits on " - " into artist "Artist" and title
                // "Song", so a hyphenated name such as "A-ha" stays whole. A title with any other
                // number of non-empty parts is ignored and the last track stays current.
                string[] songDetails = title.Split(new string[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                if (songDetails.Length == 2)
                {
                    string artist = songDetails[0].Trim();
                    string song = songDetails[1].Trim();
                    // An unchanged title on later ticks, or the same song played again straight
                    // after, raises nothing.
                    if ((artist != winampPreviousArtist) || (song != winampPreviousTitle))
                    {
                        // Each change hands handlers a new TrackInfo, so no field is left over from
                        // the last song and the one they keep stays as given.
                        Track = new TrackInfo();
                        Track.Artist = artist;
                        Track.Title = song;
                        Track.FileName = WinampLib.GetCurrentFileName();
                        Track.Player = this.Name;
                        winampPreviousArtist = Track.Artist;
                        winampPreviousTitle = Track.Title;
                        TrackChanged(Track);
                    }
                }
            }
        }

        protected virtual void TrackChanged(TrackInfo trackInfo)
        {
            // Invoking a delegate with no subscribers would throw, so the event is raised only
            // when one is attached; the TrackInfo itself is passed as the event arguments.
            if (OnTrackChanged != null)
                OnTrackChanged(this, trackInfo);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag turns repeat calls into no-ops, and the timer is only stopped and released
            // when disposing is true.
            if (!this.disposed)
            {
                if (disposing)
                {
                    this._updateTimer.Stop();
                    this._updateTimer.Enabled = false;
                    this._updateTimer.Dispose();
                }
                this.disposed = true;                
            }
        }
    }
}
