/*
 * Wraps HttpWebRequest in three ways: a text request that follows redirects automatically, a text
 * request that follows 301 and 302 responses by hand while collecting cookies, and a request that
 * returns the body as raw bytes together with its Content-Type. All three set similar request
 * options, attach their CookieContainer if they have one, and run FixCookieDomain on it before
 * sending. For any method other than GET, the body is written to the request stream before the
 * response is requested; GET never writes a body. Network and HTTP errors are not caught here and
 * reach the caller.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace mValneLix
{
    /// <summary>
    /// Предоставляет возможности для взаимодействия с веб-ресурсами.
    /// </summary>
    public static class HttpInteroperation
    {
        #region Публичные статичные методы

        /// <summary>
        /// Отправляет HTTP-запрос к серверу.
        /// </summary>
        /// <param name="url">URL к которому необходимо обратиться.</param>
        /// <param name="httpMethod">HTTP-метод который необходимо использовать.</param>
        /// <param name="contentType">Content-type запроса.</param>
        /// <param name="requestContent">Тело запроса.</param>
        /// <param name="encoding">Кодировка, которая будет использоваться для общения с сервером.</param>
        /// <param name="proxy">Прокси-сервер, через который будет производиться обращение к серверу. Если не используется, значение необходимо указать как null.</param>
        /// <returns>Текст ответа на запрос.</returns>
        public static string SendCommonRequest(string url, string httpMethod, string contentType, byte[] requestContent, Encoding encoding, WebProxy proxy, CookieContainer cookies)
        {
            // A null or empty URL returns an empty string at once, without any network call.
            if (string.IsNullOrEmpty(url))
            {
                return string.Empty;
            }

            string response = string.Empty;

            // The cast assumes an http or https URL; other schemes make WebRequest.Create return a
            // different request type, and the cast then throws.
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            if (proxy != null)
                httpWebRequest.Proxy = proxy;

            if (cookies != null)
            {
                // The caller's container is used directly, so cookies set by this response are
                // added to it and the caller can see them afterwards; FixCookieDomain adjusts its
                // domain table before the request is sent.
                httpWebRequest.CookieContainer = cookies;
                HttpInteroperation.FixCookieDomain(cookies);
            }
            
            httpWebRequest.Method = httpMethod;

            httpWebRequest.UserAgent = "Apache-HttpClient/4.0.1";

            if (!string.IsNullOrEmpty(contentType))
                httpWebRequest.ContentType = contentType;

            httpWebRequest.KeepAlive = true;
            httpWebRequest.ProtocolVersion = new Version("1.1");
            httpWebRequest.AllowAutoRedirect = true;
            // Up to 100 redirects are followed automatically; if there are more, GetResponse
            // throws a WebException.
            httpWebRequest.MaximumAutomaticRedirections = 100;
            // With Expect: 100-continue turned off, the body is sent at once instead of after
            // waiting for a 100 response; this setting belongs to the ServicePoint, which is
            // shared by requests to the same host.
            httpWebRequest.ServicePoint.Expect100Continue = false;

            // ContentLength is set only for a non-empty body; a null or empty body leaves it
            // unset.
            if (requestContent != null && requestContent.Length > 0)
                httpWebRequest.ContentLength = requestContent.Length;

            // Only the exact string "GET" selects the branch that opens no request stream.
            if (httpMethod == "GET")
            {
                using (WebResponse webResponse = httpWebRequest.GetResponse())
                {
                    using (Stream responseStream = webResponse.GetResponseStream())
                    {
                        // The response is decoded with the caller's encoding rather than any
                        // charset in the response headers, although a byte order mark at the start
                        // of the body still takes precedence.
                        using (StreamReader sr = new StreamReader(responseStream, encoding))
                            response = sr.ReadToEnd();
                    }
                }
            }
            else
            {
                // For other methods the request stream is opened even when there is no body, and
                // the whole body is written before GetResponse is called.
                using (Stream newStream = httpWebRequest.GetRequestStream())
                {
                    if (requestContent != null && requestContent.Length > 0)
                        newStream.Write(requestContent, 0, requestContent.Length);

                    using (WebResponse webResponse = httpWebRequest.GetResponse())
                    {
                        using (Stream responseStream = webResponse.GetResponseStream())
                        {
                            using (StreamReader sr = new StreamReader(responseStream, encoding))
                                response = sr.ReadToEnd();
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Обартывает HTTP-запросы у сохраняет cookies, полученные в ответе.
        /// </summary>
        /// <param name="url">URL к которому необходимо обратиться.</param>
        /// <param name="httpMethod">HTTP-метод который необходимо использовать.</param>
        /// <param name="contentType">Content-type запроса.</param>
        /// <param name="requestContent">Тело запроса.</param>
        /// <param name="encoding">Кодировка, которая будет использоваться для общения с сервером.</param>
        /// <param name="cookies">Коллекция cookies.</param>
        public static string RequestWithManualRedirecting(string url, string httpMethod, string contentType, byte[] requestContent, Encoding encoding, out CookieContainer cookies)
        {
            // A null or empty URL returns an empty string and a null container, so callers must
            // check cookies for null.
            if (string.IsNullOrEmpty(url))
            {
                cookies = null;
                return string.Empty;
            }

            string response = string.Empty;

            // followRedirect stays true only while the last response was a 301 or 302, and
            // redirectionsLeft limits how many requests are made.
            bool followRedirect = true;
            int redirectionsLeft = 100;
            string currentUrl = url;
            // A single container collects cookies across every hop and is handed back through the
            // out parameter at the end.
            CookieContainer cookieContainer = new CookieContainer();

            do
            {
                // Each hop builds a new request to currentUrl but reuses the same method, content
                // type and body, so a POST is sent again as a POST, with its body, after a
                // redirect.
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(currentUrl);

                httpWebRequest.Method = httpMethod;

                httpWebRequest.UserAgent = "Mozilla/5.0 (Windows NT 5.1; rv:13.0) Gecko/20100101 Firefox/13.0.1";

                if (!string.IsNullOrEmpty(contentType))
                    httpWebRequest.ContentType = contentType;

                httpWebRequest.KeepAlive = true;
                httpWebRequest.ProtocolVersion = new Version("1.1");
                // Automatic redirects are turned off so that each 301 or 302 comes back to this
                // loop, which lets the cookies of intermediate responses be stored and the next
                // URL be chosen here.
                httpWebRequest.AllowAutoRedirect = false;
                httpWebRequest.ServicePoint.Expect100Continue = false;

                if (requestContent != null && requestContent.Length > 0)
                    httpWebRequest.ContentLength = requestContent.Length;

                httpWebRequest.CookieContainer = cookieContainer;
                HttpInteroperation.FixCookieDomain(cookieContainer);

                if (httpMethod == "GET")
                {
                    using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                    {

                        // Only 301 and 302 count as redirects; 303, 307 and other statuses below
                        // 400 end the loop and their body becomes the result, while statuses of
                        // 400 and above make GetResponse throw a WebException.
                        if (httpWebResponse.StatusCode == HttpStatusCode.MovedPermanently || httpWebResponse.StatusCode == HttpStatusCode.Found)
                        {
                            string originAuthority = httpWebRequest.RequestUri.Authority;
                            string locationUrl = httpWebResponse.Headers["Location"];
                            if (!locationUrl.StartsWith("http://") && !locationUrl.StartsWith("https://"))
                                currentUrl = string.Format("http://{0}{1}", originAuthority, locationUrl);
                            else
                                currentUrl = locationUrl;
                        }
                        else
                        {
                            followRedirect = false;
                            using (Stream responseStream = httpWebResponse.GetResponseStream())
                            {
                                using (StreamReader sr = new StreamReader(responseStream, encoding))
                                    response = sr.ReadToEnd();
                            }
                        }
                        // Each cookie is stored under the URI of the request that received it, for
                        // redirect responses and the final response alike.
                        foreach (Cookie cookie in httpWebResponse.Cookies)
                            cookieContainer.Add(httpWebRequest.RequestUri, cookie);
                    }
                }
                else
                {
                    using (Stream newStream = httpWebRequest.GetRequestStream())
                    {
                        if (requestContent != null && requestContent.Length > 0)
                            newStream.Write(requestContent, 0, requestContent.Length);

                        using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                        {

                            // Redirects are handled the same way as in the GET branch, after the
                            // body has been written for this hop.
                            if (httpWebResponse.StatusCode == HttpStatusCode.MovedPermanently || httpWebResponse.StatusCode == HttpStatusCode.Found)
                            {
                                string originAuthority = httpWebRequest.RequestUri.Authority;
                                string locationUrl = httpWebResponse.Headers["Location"];
                                if (!locationUrl.StartsWith("http://") && !locationUrl.StartsWith("https://"))
                                    currentUrl = string.Format("http://{0}{1}", originAuthority, locationUrl);
                                else
                                    currentUrl = locationUrl;
                            }
                            else
                            {
                                followRedirect = false;
                                using (Stream responseStream = httpWebResponse.GetResponseStream())
                                {
                                    using (StreamReader sr = new StreamReader(responseStream, encoding))
                                        response = sr.ReadToEnd();
                                }
                            }
                            foreach (Cookie cookie in httpWebResponse.Cookies)
                                cookieContainer.Add(httpWebRequest.RequestUri, cookie);
                        }
                    }
                }
            } while (followRedirect && --redirectionsLeft > 0);
            // This is reached only when the last response was still a redirect; since the method
            // throws, cookies is not assigned.
            if (followRedirect)
                throw new WebException("Слишком много перенаправлений.");
            cookies = cookieContainer;
            return response;
        }

        /// <summary>
        /// Отправляет HTTP-запрос к серверу, возвращая в ответ массив байт.
        /// </summary>
        /// <param name="url">URL к которому необходимо обратиться.</param>
        /// <param name="httpMethod">HTTP-метод который необходимо использовать.</param>
        /// <param name="contentType">Content-type запроса.</param>
        /// <param name="requestContent">Тело запроса.</param>
        /// <param name="encoding">Кодировка, которая будет использоваться для общения с сервером.</param>
        /// <param name="responseContentType">Content-type ответа.</param>
        /// <returns>Текст ответа на запрос.</returns>
        public static byte[] CommonRequestWithBinaryResponse(string url, string httpMethod, string contentType, byte[] requestContent, Encoding encoding, out string responseContentType, CookieContainer cookies)
        {
            // A null or empty URL returns null rather than an empty array, and the content type is
            // set to an empty string.
            if (string.IsNullOrEmpty(url))
            {
                responseContentType = string.Empty;
                return null;
            }

            List<byte> byteList = new List<byte>();

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            httpWebRequest.Method = httpMethod;

            httpWebRequest.UserAgent = "Opera/9.80 (Windows NT 5.1; U; ru) Presto/2.10.229 Version/11.60";

            if (!string.IsNullOrEmpty(contentType))
                httpWebRequest.ContentType = contentType;

            httpWebRequest.KeepAlive = true;
            // This method asks for HTTP/1.0, while the two text methods ask for 1.1.
            httpWebRequest.ProtocolVersion = new Version("1.0");
            httpWebRequest.AllowAutoRedirect = true;
            httpWebRequest.MaximumAutomaticRedirections = 100;
            httpWebRequest.ServicePoint.Expect100Continue = false;

            if (requestContent != null && requestContent.Length > 0)
                httpWebRequest.ContentLength = requestContent.Length;

            if (cookies != null)
            {
                httpWebRequest.CookieContainer = cookies;
                HttpInteroperation.FixCookieDomain(cookies);
            }

            if (httpMethod == "GET")
            {
                using (WebResponse webResponse = httpWebRequest.GetResponse())
                {
                    using (Stream responseStream = webResponse.GetResponseStream())
                    {
                        // The body is read in 256-byte chunks until Read returns 0 and each byte
                        // is appended to the list, so the read never depends on a Content-Length
                        // being sent.
                        byte[] buffer = new byte[256];
                        while (true)
                        {
                            int readBytesCount = responseStream.Read(buffer, 0, buffer.Length);
                            if (readBytesCount <= 0)
                                break;
                            for (int i = 0; i < readBytesCount; i++)
                                byteList.Add(buffer[i]);
                        }
                    }
                    // Content-Type is read after the body; it is null when the server sends no
                    // such header and may carry parameters such as a charset.
                    responseContentType = webResponse.Headers["Content-Type"];
                }
            }
            else
            {
                using (Stream newStream = httpWebRequest.GetRequestStream())
                {
                    if (requestContent != null && requestContent.Length > 0)
                        newStream.Write(requestContent, 0, requestContent.Length);

                    using (WebResponse webResponse = httpWebRequest.GetResponse())
                    {
                        using (Stream responseStream = webResponse.GetResponseStream())
                        {
                            byte[] buffer = new byte[256];
                            while (true)
                            {
                                int readBytesCount = responseStream.Read(buffer, 0, buffer.Length);
                                if (readBytesCount <= 0)
                                    break;
                                for (int i = 0; i < readBytesCount; i++)
                                    byteList.Add(buffer[i]);
                            }
                        }
                        responseContentType = webResponse.Headers["Content-Type"];
                    }
                }
            }

            // An empty body gives an empty array, not null.
            return byteList.ToArray();
        }

        /// <summary>
        /// Получает расширение файла по content-type ответа.
        /// </summary>
        /// <param name="contentType">Content-type ответа.</param>
        /// <returns>Расширение файла.</returns>
        public static string GetExtensionByContentType(string contentType)
        {
            // Null or empty input returns an empty string, which is different from the "unknown"
            // returned for types that are not recognised.
            if (string.IsNullOrEmpty(contentType))
                return string.Empty;

            string result = string.Empty;
            // Matching is exact and case-sensitive, so "image/png" gives "png" but "image/PNG" or
            // "image/png; name=x" gives "unknown"; JPEG maps to "jpeg", not "jpg".
            switch (contentType)
            {
                case "image/gif":
                    result = "gif";
                    break;
                case "image/jpeg":
                    result = "jpeg";
                    break;
                case "image/png":
                    result = "png";
                    break;
                case "image/tiff":
                    result = "tiff";
                    break;
                default:
                    result = "unknown";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Фиксит баг с доменами в cookie.
        /// </summary>
        /// <param name="cookieContainer">Классс CookieContainer, который фиксится.</param>
        public static void FixCookieDomain(CookieContainer cookieContainer)
        {
            // Uses reflection to read the non-public instance field m_domainTable of the
            // CookieContainer as a Hashtable; if the runtime's CookieContainer has no field with
            // that name, InvokeMember throws MissingFieldException.
            Type cookieContainerType = typeof(CookieContainer);
            Hashtable table = (Hashtable)cookieContainerType.InvokeMember("m_domainTable", BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, cookieContainer, new object[] { });
            // The keys are copied into an ArrayList first, because adding entries to a Hashtable
            // while enumerating its Keys collection throws InvalidOperationException.
            ArrayList keys = new ArrayList(table.Keys);
            foreach (string key in keys)
            {
                // Each key that starts with a dot also gets its entry stored under the same key
                // without the dot, so ".host.org" gains a twin "host.org"; the dotted key stays,
                // and an existing entry under the undotted key is overwritten.
                if (key[0] == '.')
                {
                    string newKey = key.Remove(0, 1);
                    table[newKey] = table[key];
                }
            }
        }

        #endregion //Публичные статичные методы
    }
}
