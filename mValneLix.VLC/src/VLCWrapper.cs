/*
 * Fetches the text of a local now-playing page over HTTP, but only while a process named "vlc" is
 * running. GetCurrentSongTitle checks the process list through IsProcessRunnig, requests the page
 * with SendCommonRequest using GET, and turns any exception into an empty string. Callers
 * therefore get either the page body or an empty string.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Diagnostics;

namespace mValneLix.VLC
{
    public static class VLCWrapper
    {
        /// <summary>
        /// Returns the whole response body, decoded with the given encoding. A null or empty url
        /// skips the request and returns an empty string. Only the exact string "GET" takes the
        /// read-only path. Any other method opens the request stream first, writes the body if
        /// there is one, and then reads the response.
        /// </summary>
        private static string SendCommonRequest(string url, string httpMethod, string contentType, byte[] requestContent, Encoding encoding)
        {
            string response = string.Empty;

            if (!string.IsNullOrEmpty(url))
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);

                request.Method = httpMethod;
                request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; ru; rv:1.9.2.13) Gecko/20101203 Firefox/3.6.13";
                if (!string.IsNullOrEmpty(contentType)) request.ContentType = contentType;
                request.KeepAlive = true;
                request.ProtocolVersion = new Version("1.1");
                request.AllowAutoRedirect = true;
                request.MaximumAutomaticRedirections = 100;
                request.ServicePoint.Expect100Continue = false;

                // ContentLength is set only for a non-empty body, so an empty non-GET request
                // leaves it unset.
                if (requestContent != null && requestContent.Length > 0) request.ContentLength = requestContent.Length;

                if (httpMethod == "GET")
                {
                    using (WebResponse responseObject = request.GetResponse())
                    using (Stream dataStream = responseObject.GetResponseStream())
                    using (StreamReader readerStream = new StreamReader(dataStream, encoding))
                    {
                        response = readerStream.ReadToEnd();
                    }
                }
                else
                {
                    using (Stream dataStream = request.GetRequestStream())
                    {
                        if (requestContent != null && requestContent.Length > 0) dataStream.Write(requestContent, 0, requestContent.Length);

                        using (WebResponse responseObject = request.GetResponse())
                        using (Stream dataStreamRead = responseObject.GetResponseStream())
                        using (StreamReader readerStream = new StreamReader(dataStreamRead, encoding))
                        {
                            response = readerStream.ReadToEnd();
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Names are compared exactly, with case, and the scan stops at the first match.
        /// </summary>
        private static bool IsProcessRunnig(string processName)
        {
            bool result = false;

            Process[] processesList = Process.GetProcesses();
            for (int i = 0; i < processesList.Length; i++)
            {
                Process process = processesList[i];

                if (process.ProcessName == processName)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public static string GetCurrentSongTitle()
        {
            try
            {
                string response = string.Empty;

                // When no such process is running, no request is made and the empty string is
                // returned.
                if (IsProcessRunnig("vlc")) response = SendCommonRequest("http://localhost:8080/gs_now_playing.html", "GET", string.Empty, null, Encoding.Default);

                return response;
            }
            catch
            {
                // A refused connection or a read failure gives the same empty result as a missing
                // process.
                return string.Empty;
            }
        }
    }
}
