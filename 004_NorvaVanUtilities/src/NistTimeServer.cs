using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace NorvaVanUtilities
{
    /// <summary>
    /// This is a class of static methods relating to obtaining a time norm
    /// with which to compare times on other servers and devices.
    /// </summary>
    public class NistTimeServer
    {
        /// <summary>
        /// returns the time in Utc after a network call to a time server
        /// </summary>
        /// <returns>System.DateTime time in Utc</returns>
        private static async Task<DateTime> GetNetworkTimeUtc()
        {
            // MinValue is returned on a non-OK status, which would make getTimeDelta report a huge
            // negative drift.
            DateTime currentTimeFromTimeServer=DateTime.MinValue;
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(Constants.NistTimeAPI);
            webRequest.Method = Constants.GetMethod;
            webRequest.Accept = Constants.ApplicationJson;
            webRequest.UserAgent = Constants.Utilities;
            webRequest.ContentType = Constants.ApplicationJsonContentType;
            webRequest.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
            using (var webResponse = await webRequest.GetResponseAsync())
            {
                if ((webResponse as HttpWebResponse)?.StatusCode == HttpStatusCode.OK)
                {
                    var webResponseStream = new StreamReader(webResponse.GetResponseStream()).ReadToEnd();
                    // Takes the first digit run in the body as milliseconds since 1970, in seconds here.
                    Double unixStyleTime = Convert.ToInt64(Regex.Match(webResponseStream, @"\d+").Value) / 1000.0;
                    currentTimeFromTimeServer = new System.DateTime(1970, 1, 1).AddSeconds(unixStyleTime);
                }
            }
            return currentTimeFromTimeServer;
        }

        /// <summary>
        /// returns the difference in time in seconds
        /// </summary>
        /// <returns>double number of seconds</returns>
        public static async Task<double> getTimeDelta()
        {
            // The local time is read before the request, so network latency adds to the measured
            // delta.
            var currentTimeFromSystem = DateTime.UtcNow;
            var timeDeltaInUtc = (await GetNetworkTimeUtc() - currentTimeFromSystem);
            // Positive means the server is ahead of the local clock.
            return timeDeltaInUtc.TotalSeconds;
        }
    }
}
