/*
 * A player plugin that polls the local now-playing page once a second and raises OnTrackChanged
 * when the artist or title changes. Nothing is polled until Init starts the timer. On each tick,
 * the handler splits the page at '|' into a song part and a file part, then compares the song's
 * artist and title with the last pair it raised. Dispose stops and releases the timer once.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using System.IO;
using System.Web;
using mValneLix.Core;

namespace mValneLix.VLC 
{
    public class mGSVLC : IPlayerSupportPlugin, IDisposable
    {
        #region Variables

        private const string _name = "VLC";

        private TrackInfo _track = null;

        /// <summary>
        /// Both fields start empty, so the first parsed track with a non-empty artist or title
        /// raises the event.
        /// </summary>
        private string vlcPreviousArtist = string.Empty;
        private string vlcPreviousTitle = string.Empty;

        private System.Timers.Timer _updateTimer = null;

        #endregion

        #region Events

        public event EventHandler OnTrackChanged;

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
        }

        public TrackInfo Track
        {
            get { return _track; }
            set { _track = value; }
        }

        #endregion

        #region Constructors

        public mGSVLC()
        {
            _updateTimer = new System.Timers.Timer();
            Track = new TrackInfo();
        }

        #endregion

        #region Functions

        /// <summary>
        /// The timer ticks every 1000 ms. Once SynchronizingObject is set, Elapsed is marshalled to
        /// the thread that owns syncObject, and OnTrackChanged handlers run there.
        /// </summary>
        public void Init(Control syncObject)
        {
            _updateTimer.Elapsed += new ElapsedEventHandler(_updateTimer_Elapsed);
            _updateTimer.Interval = 1000;
            _updateTimer.Enabled = true;
            _updateTimer.Start();
            _updateTimer.SynchronizingObject = syncObject;
        }

        /// <summary>
        /// Makes a fresh request instead of reading Track. A missing process or a failed request
        /// yields an empty page, which gives false.
        /// </summary>
        public bool IsPlaying()
        {
            bool result = false;

            string response = VLCWrapper.GetCurrentSongTitle().Split('|')[0].Trim();
            // A page whose part before '|' is "-" alone counts as not playing, since it has no
            // artist or title around the separator.
            if (!string.IsNullOrEmpty(response) && response != "-")
            {
                result = true;
            }

            return result;
        }

        #endregion

        #region Event Functions

        /// <summary>
        /// Каждую секунду опрашивает плейер об исполняемом треке
        /// </summary>
        void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string response = VLCWrapper.GetCurrentSongTitle();

            if (!string.IsNullOrEmpty(response))
            {
                // Artist and title are the two sides of " - " in the part before '|', so a hyphen
                // inside a name stays: "A-ha - Take On Me" gives artist "A-ha".
                string[] songDetails = response.Split('|')[0].Split(new string[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                // Empty pieces are dropped, so "Artist - Title||file" still yields the file name
                // as the second part.
                string[] pageParts = response.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                // A page with no " - " in its song part, or with nothing after '|', is skipped and
                // the previous pair is left unchanged.
                if (songDetails.Length < 2 || pageParts.Length < 2) return;

                string artist = songDetails[0].Trim();
                string title = songDetails[1].Trim();
                string fileName = pageParts[1].Trim();

                fileName = HttpUtility.UrlDecode(fileName);
                fileName = fileName.Replace("file:///", string.Empty);
                fileName = fileName.Replace("/", "\\");
                fileName = Path.GetFileName(fileName);

                // Only artist and title are compared, so the same song played from another file
                // raises nothing.
                if (artist != vlcPreviousArtist || title != vlcPreviousTitle)
                {
                    // Each change hands handlers a new TrackInfo, so the one they keep stays as given.
                    Track = new TrackInfo();
                    Track.Artist = artist;
                    Track.Title = title;
                    Track.FileName = fileName;
                    Track.Player = Name;

                    vlcPreviousArtist = Track.Artist;
                    vlcPreviousTitle = Track.Title;

                    TrackChanged(Track);
                }
            }
        }

        /// <summary>
        /// trackInfo is sent as the event's EventArgs. With no subscribers, nothing happens.
        /// </summary>
        protected virtual void TrackChanged(TrackInfo trackInfo)
        {
            if (OnTrackChanged != null) OnTrackChanged(this, trackInfo);
        }

        #endregion

        #region IDisposable

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeat calls do nothing. A call with disposing set to false only
        /// sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _updateTimer.Stop();
                    _updateTimer.Enabled = false;
                    _updateTimer.Dispose();
                }

                disposed = true;
            }
        }

        #endregion
    }
}
