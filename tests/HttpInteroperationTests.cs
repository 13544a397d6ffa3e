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
        private static readonly byte[] Photo = { 0x89, 0x50, 0x4E, 0x47, 0, 1, 2, 255 };
        private readonly HttpListener _server = new HttpListener();
        private readonly string _address;

        /// <summary>
        /// A local site: /start sets a cookie and redirects to /final by a relative Location; /final shows the cookie it got back; /photo is a PNG.
        /// </summary>
        public HttpInteroperationTests()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            _address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            _server.Prefixes.Add(_address);
            _server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                try { context = _server.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }

                HttpListenerResponse response = context.Response;
                byte[] body = new byte[0];
                switch (context.Request.Url.AbsolutePath)
                {
                    case "/start":
                        response.StatusCode = 302;
                        response.RedirectLocation = "/final";
                        response.AppendHeader("Set-Cookie", "session=abc; Path=/");
                        break;
                    case "/final":
                        Cookie session = context.Request.Cookies["session"];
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
            Assert.Equal("abc", cookies.GetCookies(new Uri(_address))["session"].Value);
        }

        [Fact]
        public void BinaryRequestReturnsTheBytesAndTheirContentType()
        {
            string contentType;
            byte[] photo = HttpInteroperation.CommonRequestWithBinaryResponse(_address + "photo", "GET", string.Empty, null, Encoding.UTF8, out contentType, null);

            Assert.Equal(Photo, photo);
            Assert.Equal("image/png", contentType);
            Assert.Equal("png", HttpInteroperation.GetExtensionByContentType(contentType));
        }
    }
}
