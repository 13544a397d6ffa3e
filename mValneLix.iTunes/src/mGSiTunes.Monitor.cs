namespace mValneLix.iTunes
{
    using System.Timers;
    using iTunesLib;

    public partial class mGSiTunes
    {
        /// <summary>
        /// Connects to iTunes once its process runs and drops the connection when the process is
        /// gone; a failing connection is retried on the next tick.
        /// </summary>
        private void _iTunesMonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!IsProcessRunnig(Name))
                    iTunesPlayerInstance = null;
                else if (iTunesPlayerInstance == null)
                    iTunesPlayerInstance = new iTunesAppClass();
            }
            catch
            { }
        }
    }
}
