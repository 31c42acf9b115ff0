using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// HTTP calls to the sync server and the update feed, with JSON bodies. A request that gets no
    /// answer or an error status gives null (PostData, DownloadType) or the status (DeleteData).
    /// </summary>
    public static class WebUtil
    {
        private static readonly ILog m_log = LogManager.GetLogger(typeof(WebUtil));

        private const string JSON_CONTENT_TYPE = "application/json";

        /// <summary>
        /// Milliseconds a server request may take, set with SetWebTimeout; it starts at
        /// HttpWebRequest's own default.
        /// </summary>
        private static int m_webTimeout = 100000;

        /// <summary>
        /// The MIME type of a file extension such as ".mp3"; unknown extensions give
        /// application/octet-stream.
        /// </summary>
        public static string GetMimeType(string extension)
        {
            return MimeMapping.GetMimeMapping(extension);
        }

        /// <summary>
        /// The data type of a MIME type: its top-level type, with audio named as music, so
        /// "audio/mpeg" gives Constants.DEVICE_TYPE_MUSIC, "video/mp4" DEVICE_TYPE_VIDEO and
        /// "image/png" "image".
        /// </summary>
        public static string GetDType(string mimeType)
        {
            string mediaType = mimeType.Split('/')[0];
            if (mediaType == "audio")
            {
                return Constants.DEVICE_TYPE_MUSIC;
            }
            if (mediaType == "video")
            {
                return Constants.DEVICE_TYPE_VIDEO;
            }
            return mediaType;
        }

        /// <summary>
        /// Sets the timeout of the server requests that follow.
        /// </summary>
        public static void SetWebTimeout(int milliseconds)
        {
            m_webTimeout = milliseconds;
        }

        /// <summary>
        /// Scheme, host and path of url, without query and fragment. url may be relative to
        /// baseUri; with a null baseUri it must be absolute.
        /// </summary>
        public static string getBaseUrl(string url, Uri baseUri)
        {
            Uri uri = baseUri == null ? new Uri(url) : new Uri(baseUri, url);
            return uri.GetLeftPart(UriPartial.Path);
        }

        /// <summary>
        /// POSTs data as JSON and reads the answer as a T. httpCode is the answer's status, or 0
        /// when none came; then, and on an error status, the result is null.
        /// </summary>
        /// <param name="useWebTimeout">true: the SetWebTimeout timeout; false: the default one.</param>
        public static T PostData<T>(string url, WebHeaderCollection headers, byte[] data, out HttpStatusCode httpCode, bool useWebTimeout)
        {
            HttpWebRequest request = CreateRequest(url, "POST", headers, useWebTimeout);
            request.ContentType = JSON_CONTENT_TYPE;
            request.ContentLength = data.Length;
            try
            {
                using (Stream body = request.GetRequestStream())
                {
                    body.Write(data, 0, data.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    httpCode = response.StatusCode;
                    return ReadJson<T>(response);
                }
            }
            catch (WebException e)
            {
                httpCode = StatusOf(e);
                m_log.Error("PostData " + url + ": " + e.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Sends a DELETE and gives the answer's status; an error status is given back too. No
        /// answer at all throws the WebException.
        /// </summary>
        public static HttpStatusCode DeleteData(string url, WebHeaderCollection headers)
        {
            HttpWebRequest request = CreateRequest(url, "DELETE", headers, true);
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode;
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                m_log.Error("DeleteData " + url + ": " + e.Message);
                return StatusOf(e);
            }
        }

        /// <summary>
        /// GETs url and reads the answer as a T; null when no answer or an error status came.
        /// </summary>
        /// <param name="useWebTimeout">true: the SetWebTimeout timeout; false: the default one.</param>
        public static T DownloadType<T>(string url, bool useWebTimeout = true)
        {
            HttpWebRequest request = CreateRequest(url, "GET", null, useWebTimeout);
            request.Accept = JSON_CONTENT_TYPE;
            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return ReadJson<T>(response);
                }
            }
            catch (WebException e)
            {
                e.Response?.Close();
                m_log.Error("DownloadType " + url + ": " + e.Message);
                return default(T);
            }
        }

        private static HttpWebRequest CreateRequest(string url, string method, WebHeaderCollection headers, bool useWebTimeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (headers != null)
            {
                request.Headers.Add(headers);
            }
            if (useWebTimeout)
            {
                request.Timeout = m_webTimeout;
                request.ReadWriteTimeout = m_webTimeout;
            }
            return request;
        }

        private static T ReadJson<T>(HttpWebResponse response)
        {
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// The status of a failed request's answer, 0 when there was none; the answer is closed.
        /// </summary>
        private static HttpStatusCode StatusOf(WebException e)
        {
            var response = e.Response as HttpWebResponse;
            if (response == null)
            {
                return 0;
            }
            using (response)
            {
                return response.StatusCode;
            }
        }
    }
}
