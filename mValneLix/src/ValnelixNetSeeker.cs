/*
 * Looks up lyrics data for a track through a web API and writes the answer back into the given
 * TrackInfo. GetLyrics puts artist, title and file name into the query string, each passed through
 * Encode, and adds a SHA-1 hash of the three values followed by _secretString. The reply is parsed
 * as XML, and only the elements that are present are copied onto the track, including a corrected
 * artist and title. Every exception is swallowed, so the caller sees only the fields that were
 * changed before the failure.
 */
using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

using mValneLix.Core;

namespace mValneLix
{
    /// <summary>
    /// Предоставляет различные методы для обращения к valnelix.net.
    /// </summary>
    public static class ValnelixNetSeeker
    {
        /// <summary>
        /// Секретная строка.
        /// </summary>
        private static string _secretString = "YOUR_SECRET_STRING";

        #region Публичные методы

        /// <summary>
        /// Получает ссылку на текст песни на valnelix.net.
        /// </summary>
        /// <param name="trackInfo">Информация о треке.</param>
        public static void GetLyrics(TrackInfo trackInfo)
        {
            try
            {
                // Nothing is sent unless the track exists and has both an artist and a title; the
                // file name is optional.
                if (trackInfo != null && !string.IsNullOrEmpty(trackInfo.Artist) && !string.IsNullOrEmpty(trackInfo.Title))
                {
                    string apiServiceUrl = "http://valnelix.net/api/Service.ashx";

                    StringBuilder hashSourceSb = new StringBuilder();
                    StringBuilder paramsSb = new StringBuilder();

                    if (string.IsNullOrEmpty(trackInfo.Artist))
                        trackInfo.Artist = "UnknownArtist";
                    paramsSb.AppendFormat("{0}={1}", "artist", ValnelixNetSeeker.Encode(trackInfo.Artist));
                    hashSourceSb.Append(trackInfo.Artist);

                    if (string.IsNullOrEmpty(trackInfo.Title))
                        trackInfo.Title = "UnknownTitle";
                    paramsSb.AppendFormat("&{0}={1}", "title", ValnelixNetSeeker.Encode(trackInfo.Title));
                    hashSourceSb.Append(trackInfo.Title);

                    // A missing file name is replaced in trackInfo itself, so the caller's object
                    // keeps "UnknownFileName" even if the request fails later.
                    if (string.IsNullOrEmpty(trackInfo.FileName))
                        trackInfo.FileName = "UnknownFileName";
                    paramsSb.AppendFormat("&{0}={1}", "filename", ValnelixNetSeeker.Encode(trackInfo.FileName));
                    hashSourceSb.Append(trackInfo.FileName);

                    // The hash source is the unencoded values joined with no separator, in the
                    // order artist, title, file name, then _secretString; changing any of them or
                    // their order changes requestHash.
                    hashSourceSb.Append(_secretString);

                    string hashString = ValnelixNetSeeker.Sha1Hash(hashSourceSb.ToString());

                    // The hex digest is passed through Encode too, like the other parameters.
                    paramsSb.AppendFormat("&requestHash={0}", ValnelixNetSeeker.Encode(hashString));

                    apiServiceUrl = string.Format("{0}?{1}", apiServiceUrl, paramsSb.ToString());
                    // The request uses GET with UTF-8 decoding, no proxy and no cookies; an empty
                    // reply skips parsing.
                    string outputString = HttpInteroperation.SendCommonRequest(apiServiceUrl, "GET", string.Empty, null, Encoding.UTF8, null, null);

                    if (!string.IsNullOrEmpty(outputString))
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        xmlDocument.LoadXml(outputString);
                        XmlNode lyricsUrlNode = xmlDocument.SelectSingleNode("response/content/lyricsURL");
                        if (lyricsUrlNode != null)
                            trackInfo.LyricsURL = lyricsUrlNode.InnerText;
                        XmlNode lyricsPhotoUrlNode = xmlDocument.SelectSingleNode("response/content/photoURL");
                        if (lyricsPhotoUrlNode != null)
                            trackInfo.ArtistPhotoURL = lyricsPhotoUrlNode.InnerText;
                        XmlNode lyricsTeaserNode = xmlDocument.SelectSingleNode("response/content/lyricsTeaser");
                        if (lyricsTeaserNode != null)
                            trackInfo.LyricsTeaser = lyricsTeaserNode.InnerText;
                        // When they are present, the corrected spellings replace the artist and
                        // title that the request was made with.
                        XmlNode correctArtistNode = xmlDocument.SelectSingleNode("response/content/correctArtist");
                        if (correctArtistNode != null)
                            trackInfo.Artist = correctArtistNode.InnerText;
                        XmlNode correctTitleNode = xmlDocument.SelectSingleNode("response/content/correctTitle");
                        if (correctTitleNode != null)
                            trackInfo.Title = correctTitleNode.InnerText;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion //Публичные методы

        #region Вспомогательные методы

        /// <summary>
        /// Вычисляет SHA1-хэш строки.
        /// </summary>
        /// <param name="text">Исходная строка.</param>
        /// <returns>SHA1-хэш строки.</returns>
        private static string Sha1Hash(string text)
        {
            // Empty text returns an empty string, which GetLyrics never passes, because the file
            // name is always non-empty by this point.
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            // The bytes come from Encoding.Default while the query values use UTF-8, so the hash
            // of non-ASCII names depends on the system's default encoding.
            byte[] data = Encoding.Default.GetBytes(text);

            SHA1CryptoServiceProvider cryptoService = new SHA1CryptoServiceProvider();
            // BitConverter gives uppercase hex pairs joined by dashes; removing the dashes leaves
            // 40 characters for the 20-byte digest.
            string result = BitConverter.ToString(cryptoService.ComputeHash(data)).Replace("-", string.Empty);
            return result;
        }

        /// <summary>
        /// Производит кодирование запроса по методу Base64.
        /// </summary>
        /// <param name="input">Входная строка для кодирования.</param>
        /// <returns>Результат перекодирования.</returns>
        private static string Encode(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            // The input is turned into UTF-8 bytes and then standard Base64; for example, "a"
            // becomes "YQ==", which the replacements below turn into "YQ_C__C_".
            byte[] data = Encoding.UTF8.GetBytes(input);
            string result = Convert.ToBase64String(data);

            // Base64 output never contains '_', so the three tokens can't be confused with encoded
            // data, and no replacement adds a character that a later step replaces, so the order
            // of the three steps does not change the result.
            if (result.Contains("/"))
                result = result.Replace("/", "_A_");

            if (result.Contains("+"))
                result = result.Replace("+", "_B_");

            if (result.Contains("="))
                result = result.Replace("=", "_C_");

            return result;
        }

        #endregion //Вспомогательные методы
    }
}
