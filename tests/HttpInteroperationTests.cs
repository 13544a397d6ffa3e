using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace mValneLix.Tests
{
    public class HttpInteroperationTests : IDisposable
    {
        /// <summary>
        /// An arbitrary body served by /photo; the binary test expects exactly these bytes back.
        /// </summary>
        private static readonly byte[] Photo = { 0x89, 0x50, 0x4E, 0x47, 0, 1, 2, 255 };
        private readonly HttpListener _server = new HttpListener();
        private readonly string _address;
        private readonly int _port;
        /// <summary>
        /// Counts requests to /loop. xUnit builds a new instance for each test, so the count starts
        /// at zero in every test.
        /// </summary>
        private int _loopRequests;

        /// <summary>
        /// A local site, also under the name localhost: /start sets a cookie and redirects to /final by a relative Location,
        /// /tohost does the same to /final on localhost, /secure redirects to https; /final shows the cookie it got back;
        /// /loop redirects to itself 150 times before it answers; /photo is a PNG.
        /// </summary>
        public HttpInteroperationTests()
        {
            // Port 0 lets the OS pick a free port. The listener is stopped at once so HttpListener
            // can bind that port instead.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            _port = ((IPEndPoint)free.LocalEndpoint).Port;
            _address = "http://127.0.0.1:" + _port + "/";
            free.Stop();
            _server.Prefixes.Add(_address);
            // /tohost redirects to this localhost prefix; without it, that hop would get no answer
            // from this server.
            _server.Prefixes.Add("http://localhost:" + _port + "/");
            _server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                // Close in Dispose makes the blocked GetContext throw, and either exception ends
                // the thread.
                try { context = _server.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }

                HttpListenerResponse response = context.Response;
                byte[] body = new byte[0];
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/start":
                        response.StatusCode = 302;
                        // A relative Location, which the client has to resolve against the request
                        // URL.
                        response.RedirectLocation = "/final";
                        response.AppendHeader("Set-Cookie", "session=abc; Path=/");
                        break;
                    case "/tohost":
                        response.StatusCode = 302;
                        response.RedirectLocation = "http://localhost:" + _port + "/final";
                        response.AppendHeader("Set-Cookie", "session=abc; Path=/");
                        break;
                    case "/secure":
                        response.StatusCode = 302;
                        // The target comes from the query string, so each test chooses where
                        // /secure sends the client.
                        response.RedirectLocation = context.Request.QueryString["to"];
                        break;
                    case "/loop":
                        // After 150 redirects, the 151st request falls through with the default
                        // 200 status and an empty body.
                        if (++_loopRequests <= 150)
                        {
                            response.StatusCode = 302;
                            response.RedirectLocation = "/loop";
                        }
                        break;
                    case "/final":
                        Cookie session = context.Request.Cookies["session"];
                        // Echoes the cookie the client sent back, so a test can see whether it was
                        // carried over the redirect.
                        body = Encoding.UTF8.GetBytes("final page, session " + (session == null ? "none" : session.Value));
                        break;
                    case "/photo":
                        response.ContentType = "image/png";
                        body = Photo;
                        break;
                    default:
                        response.StatusCode = 404;
                        break;
                }
                // The length is set before writing, so empty answers such as redirects and 404s
                // are complete once Close runs.
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
        }

        public void Dispose()
        {
            _server.Close();
        }

        [Fact]
        public void ManualRedirectFollowsARelativeLocationOnTheSameHostAndKeepsTheCookie()
        {
            CookieContainer cookies;
            string page = HttpInteroperation.RequestWithManualRedirecting(_address + "start", "GET", string.Empty, null, Encoding.UTF8, out cookies);

            Assert.Equal("final page, session abc", page);
            // The cookie is also kept in the returned container under the server's own address.
            Assert.Equal("abc", cookies.GetCookies(new Uri(_address))["session"].Value);
        }

        [Fact]
        public void ManualRedirectToAnotherHostKeepsTheCookieForTheHostThatSetIt()
        {
            CookieContainer cookies;
            string page = HttpInteroperation.RequestWithManualRedirecting(_address + "tohost", "GET", string.Empty, null, Encoding.UTF8, out cookies);

            Assert.Equal("final page, session none", page);
            Assert.Equal("abc", cookies.GetCookies(new Uri(_address))["session"].Value);
        }

        [Fact]
        public void ManualRedirectGoesToAnHttpsLocationAndStopsOnARedirectLoop()
        {
            // The https address is a bare socket: it only shows what the client sends first.
            TcpListener secure = new TcpListener(IPAddress.Loopback, 0);
            secure.Start();
            int firstByte = -1;
            // Reads only the first byte the client sends and then closes the connection, so the
            // handshake can never complete.
            Thread accept = new Thread(() => { using (TcpClient client = secure.AcceptTcpClient()) firstByte = client.GetStream().ReadByte(); }) { IsBackground = true };
            accept.Start();
            CookieContainer cookies;

            string secureUrl = "https://127.0.0.1:" + ((IPEndPoint)secure.LocalEndpoint).Port + "/final";
            // Following /secure to https reaches the bare socket, which closes without a TLS
            // reply, so the call must throw.
            Assert.Throws<WebException>(() => HttpInteroperation.RequestWithManualRedirecting(_address + "secure?to=" + Uri.EscapeDataString(secureUrl), "GET", string.Empty, null, Encoding.UTF8, out cookies));
            // Waits up to five seconds for the accept thread, so firstByte is set before it is
            // checked.
            Assert.True(accept.Join(5000));
            secure.Stop();
            Assert.Equal(0x16, firstByte); // a TLS handshake

            // Passes only if the client throws rather than following the loop all the way to its
            // final empty 200 answer.
            Assert.Throws<WebException>(() => HttpInteroperation.RequestWithManualRedirecting(_address + "loop", "GET", string.Empty, null, Encoding.UTF8, out cookies));
        }

        [Fact]
        public void BinaryRequestReturnsTheBytesAndTheirContentType()
        {
            string contentType;
            byte[] photo = HttpInteroperation.CommonRequestWithBinaryResponse(_address + "photo", "GET", string.Empty, null, Encoding.UTF8, out contentType, null);

            Assert.Equal(Photo, photo);
            Assert.Equal("image/png", contentType);
            // The image/png content type maps to the extension png.
            Assert.Equal("png", HttpInteroperation.GetExtensionByContentType(contentType));
        }
    }
}
