/*
 * Watches the iTunes player through its COM interface and reports track changes to the host as
 * TrackInfo events. Init starts two timers whose Elapsed handlers run on the given control's
 * thread. Each second, the update handler reads the current track and compares its artist and
 * title with the last pair seen. On a difference it builds a new TrackInfo, stores it in Track and
 * raises OnTrackChanged. The update handler and IsPlaying both do nothing unless a process with
 * the player's name is running and the COM instance field is set, and Dispose stops both timers
 * and drops that reference.
 */
namespace mValneLix.iTunes
{
    using System;
    using iTunesLib;
    using System.Windows.Forms;
    using System.Diagnostics;

    using System.IO;
    using System.Timers;
    using mValneLix.Core;

    public partial class mGSiTunes : IPlayerSupportPlugin, IDisposable
    {
        #region Private Members

        const string _name = "iTunes";
        private TrackInfo _track = null;

        public event EventHandler OnTrackChanged;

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

        #region IDisposable Members

        private bool disposed = false;
        private iTunesLib.iTunesAppClass iTunesPlayerInstance = null;
        /// <summary>
        /// Both start empty, so a track whose artist and title are both empty raises no event on
        /// the first poll.
        /// </summary>
        private string iTunesPreviousArtist = string.Empty;
        private string iTunesPreviousTitle = string.Empty;
        System.Timers.Timer _updateTimer = null;
        System.Timers.Timer _iTunesMonitorTimer = null;

        public mGSiTunes()
        {
            _updateTimer = new System.Timers.Timer();
            _iTunesMonitorTimer = new System.Timers.Timer();
            Track = new TrackInfo();
        }

        /// <summary>
        /// Each call attaches another Elapsed handler to each timer, so calling it twice makes
        /// every tick run the handlers twice.
        /// </summary>
        public void Init(Control syncObject)
        {


            _updateTimer.Elapsed += new ElapsedEventHandler(_updateTimer_Elapsed);
            _updateTimer.Interval = 1000;
            _updateTimer.Enabled = true;
            _updateTimer.Start();
            _updateTimer.SynchronizingObject = syncObject;

          
            _iTunesMonitorTimer.Elapsed += new ElapsedEventHandler(_iTunesMonitorTimer_Elapsed);
            _iTunesMonitorTimer.Interval = 10000;
            _iTunesMonitorTimer.Enabled = true;
            _iTunesMonitorTimer.Start();
            _iTunesMonitorTimer.SynchronizingObject = syncObject;

        }

        /// <summary>
        /// Gives true only when the player process exists and the COM instance reports the playing
        /// state; a paused or stopped player gives false.
        /// </summary>
        public bool IsPlaying()
        {
            bool result = false;
            bool processRunning = IsProcessRunnig(Name);

            if (processRunning)
            {
                if (iTunesPlayerInstance != null && 
                    iTunesPlayerInstance.PlayerState == ITPlayerState.ITPlayerStatePlaying)
                    result = true;

            }


            return result;
        }


        /// <summary>
        /// Any exception from the COM calls or the process scan is swallowed, so a failed poll
        /// raises no event for that tick.
        /// </summary>
        private void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                bool processRunning = IsProcessRunnig(Name);
                if (iTunesPlayerInstance == null || !processRunning)
                    return;

                iTunesLib.IITTrack track = iTunesPlayerInstance.CurrentTrack;


                if (track == null)
                    return;

                String artist = track.Artist;
                String title = track.Name;

                if (artist != iTunesPreviousArtist || title != iTunesPreviousTitle)
                {
                    // A new TrackInfo is filled, so a FileName from a previous file track does not
                    // stay on a track that is not a file, and a handler keeps the track it was given.
                    Track = new TrackInfo();

                    Track.Artist = artist;
                    Track.Title = title;
                    // Only file tracks carry a Location, so for any other kind FileName stays empty.
                    if (track.Kind == ITTrackKind.ITTrackKindFile)
                    {
                        iTunesLib.IITFileOrCDTrack fileTrack = (iTunesLib.IITFileOrCDTrack)track;
                        Track.FileName = Path.GetFileName(fileTrack.Location);                        
                    }
                    Track.Player = Name;
                    // With artist A and title X stored here, later ticks that read A and X again
                    // skip this block, so the event fires once per change.
                    iTunesPreviousArtist = Track.Artist;
                    iTunesPreviousTitle = Track.Title;
                    TrackChanged(Track);

                }

            }
            catch
            { }
        
           
        }

        /// <summary>
        /// Passes the TrackInfo itself as the event arguments; with no handler attached nothing
        /// happens.
        /// </summary>
        protected virtual void TrackChanged(TrackInfo trackInfo)
        {
            if (OnTrackChanged != null)
                OnTrackChanged(this, trackInfo);
        }

        /// <summary>
        /// Compares each process name with ordinal, case-sensitive equality and stops at the first
        /// match.
        /// </summary>
        private bool IsProcessRunnig(string processName)
        {
            bool result = false;

            Process process = null;
            Process[] processList = Process.GetProcesses();

            for (Int32 i = 0; i < processList.Length; i++)
            {
                process = processList[i];
                // Under Mono the name is read only now: a process that exited since the list was taken isn't the player.
                string name;
                try { name = process.ProcessName; }
                catch (InvalidOperationException) { continue; }
                if (name == processName)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls harmless, and the timers are released only on the
        /// path from Dispose().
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

                    _iTunesMonitorTimer.Stop();
                    _iTunesMonitorTimer.Enabled = false;
                    _iTunesMonitorTimer.Dispose();

                    iTunesPlayerInstance = null;
                }



                disposed = true;
            }
        }

        #endregion
    }
}
