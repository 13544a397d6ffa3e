using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using mValneLix.Core;
using Xunit;

namespace mValneLix.Tests
{
    public class LyricsTests : IDisposable
    {
        /// <summary>
        /// Captured when the instance is built, before the constructor swaps the default proxy, so
        /// Dispose can put it back.
        /// </summary>
        private readonly IWebProxy _previousProxy = WebRequest.DefaultWebProxy;
        private readonly Process _service;

        public LyricsTests()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            _service = TestPaths.StartStub("ValnelixNet", "--urls", address);
            // What http_proxy does for the program: valnelix.net is the stand-in, this machine is reached directly.
            WebRequest.DefaultWebProxy = new WebProxy(address, true);
            Assert.True(TestPaths.WaitFor(() =>
            {
                try { WebRequest.Create("http://valnelix.net/").GetResponse().Close(); return true; }
                catch (WebException e) { return e.Response != null; }
            }, 30), "the lyrics service stand-in did not start");
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = _previousProxy;
            TestPaths.Stop(_service);
        }

        [Fact]
        public void GetLyricsFindsACatalogueSongInOtherLetterCaseAndNothingForAnother()
        {
            TrackInfo found = new TrackInfo { Artist = "иван ларионов", Title = "КАЛИНКА", FileName = "kalinka.mp3" };
            // The letter case differs from the catalogue, so the match has to ignore case.
            ValnelixNetSeeker.GetLyrics(found);

            Assert.Equal("http://valnelix.net/lyrics/ivan-larionov/kalinka", found.LyricsURL);
            Assert.Equal("http://valnelix.net/photos/ivan-larionov.png", found.ArtistPhotoURL);
            Assert.StartsWith("Калинка, калинка, калинка моя!", found.LyricsTeaser);
            // Artist and title are replaced by the catalogue's spelling rather than left as given.
            Assert.Equal("Иван Ларионов", found.Artist);
            Assert.Equal("Калинка", found.Title);

            TrackInfo missing = new TrackInfo { Artist = "Nobody Known", Title = "No Such Song" };
            ValnelixNetSeeker.GetLyrics(missing);

            // With no match, LyricsURL is empty rather than null and the given artist is kept.
            Assert.Equal(string.Empty, missing.LyricsURL);
            Assert.Equal("Nobody Known", missing.Artist);
        }

        [Fact]
        public void FoundSongShowsInTheNotificationUntilItsTimerEnds()
        {
            TrackInfo track = new TrackInfo { Artist = "traditional", Title = "greensleeves" };
            ValnelixNetSeeker.GetLyrics(track);

            NotifyLyricsForm form = new NotifyLyricsForm();
            // A one-second close timer lets the self-closing check below finish within its
            // five-second wait.
            form.CloseTimer.Interval = 1000;
            form.ShowNotify(track);

            Assert.Equal("Traditional", form.Controls["_mArtist"].Text);
            Assert.Equal("Greensleeves", form.Controls["_mSong"].Text);
            Assert.Equal("Alas, my love, you do me ...", form.Controls["_mSongTeaser"].Text);
            // The photo can arrive after ShowNotify returns, so the test polls for it.
            Assert.True(TestPaths.WaitFor(() => ((PictureBox)form.Controls["_mArtistPhoto"]).Image != null, 5), "no photo");
            // When its close timer ends, the form disposes itself.
            Assert.True(TestPaths.WaitFor(() => form.IsDisposed, 5), "the notification did not close");
        }

        [Fact]
        public void NotificationShowsAtOnceWhileASlowPhotoLoads()
        {
            // The photo's address answers after three seconds.
            TcpListener photoServer = new TcpListener(IPAddress.Loopback, 0);
            photoServer.Start();
            new Thread(() =>
            {
                using (TcpClient client = photoServer.AcceptTcpClient())
                using (MemoryStream png = new MemoryStream())
                {
                    // Reads the request once, at most 4096 bytes and without parsing it, before
                    // the delay.
                    client.GetStream().Read(new byte[4096], 0, 4096);
                    Thread.Sleep(3000);
                    new Bitmap(1, 1).Save(png, ImageFormat.Png);
                    // An HTTP/1.0 answer with no Content-Length, so the body ends when the using
                    // block closes the connection.
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: image/png\r\n\r\n");
                    client.GetStream().Write(head, 0, head.Length);
                    png.WriteTo(client.GetStream());
                }
            }) { IsBackground = true }.Start();
            TrackInfo track = new TrackInfo { Artist = "Traditional", Title = "Greensleeves", ArtistPhotoURL = "http://127.0.0.1:" + ((IPEndPoint)photoServer.LocalEndpoint).Port + "/photo.png" };

            using (NotifyLyricsForm form = new NotifyLyricsForm())
            {
                Stopwatch showing = Stopwatch.StartNew();
                form.ShowNotify(track);
                // Two seconds is less than the server's three-second delay, so ShowNotify must not
                // wait for the download.
                Assert.True(showing.ElapsedMilliseconds < 2000, "the notification waited " + showing.ElapsedMilliseconds + " ms for its photo");
                Assert.True(TestPaths.WaitFor(() => ((PictureBox)form.Controls["_mArtistPhoto"]).Image != null, 10), "no photo");
            }
            photoServer.Stop();
        }
    }
}
