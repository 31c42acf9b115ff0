/*
 * Builds per-user routes on a local HTTP hub-status endpoint, keyed by the SID of the Windows user
 * running the process. Pause and resume send a bodiless GET to ".../status/<SID>/pause/1" or
 * ".../pause/0" and report whether the hub answered 200. Status queries build ".../status/<SID>",
 * optionally followed by "/filters/<number>", and hand that URL on to the response parser.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Text;
using log4net;
using NorvaVan.Server.Json;

namespace NorvaVan.Server
{
    public static class HubStatusHandler
    {
        /// <summary>
        /// The numbers go into the URL as integers: DeviceStatus is 0, PowerSettings 1, RecentFiles
        /// 2, UpdateStatus 3. None is -1 and means no filter segment is added.
        /// </summary>
        public enum Filters
        {
            DeviceStatus,
            PowerSettings,
            RecentFiles,
            UpdateStatus,
            None = -1
        }
        private const string HUB_STATUS_URL = "http://localhost:13147/homehub/status/";
        private static ILog m_log = LogManager.GetLogger(typeof(HubStatusHandler));
        private static IHubStatus parseHubStatusResponse(string message)
        {
            m_log.Debug("===========enter parseHubStatusResponse==============");
            return null;
        }

        /// <summary>
        /// message is the full request URL, not a body. GetResponse throws on error statuses and on
        /// network failures; those are logged and become false, so a caller can't tell a refused
        /// pause from an unreachable hub.
        /// </summary>
        private static bool makeHubStatusRequest(string message)
        {
            m_log.Debug("===========enter parseHubStatusResponse==============");
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(message);

            request.Method = "GET";
            request.ContentLength = 0;

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // A success code other than 200, such as 204, also returns false.
                    return response.StatusCode == System.Net.HttpStatusCode.OK;
                }
            }
            catch (Exception e)
            {
                m_log.Debug("Could not deal with hub.  Error =" + e);
                return false;
            }
        }

        public static bool pauseService()
        {
            // The SID comes from the process token, so a service account and the desktop user
            // would address different routes.
            string UserSID = WindowsIdentity.GetCurrent().User.ToString();
            var make_route = new StringBuilder(HUB_STATUS_URL);
            make_route.Append(UserSID).Append("/pause/").Append(1);
            return makeHubStatusRequest(make_route.ToString());
        }

        public static bool resumeService()
        {
            string UserSID = WindowsIdentity.GetCurrent().User.ToString();
            StringBuilder make_route = new StringBuilder(HUB_STATUS_URL);
            make_route.Append(UserSID).Append("/pause/").Append(0);
            return makeHubStatusRequest(make_route.ToString());
        }

        public static IHubStatus getHubStatusByFiler(Filters filter)
        {
            string UserSID = WindowsIdentity.GetCurrent().User.ToString();
            var make_route = new StringBuilder(HUB_STATUS_URL);
            make_route.Append(UserSID);

            // For example, PowerSettings gives ".../status/<SID>/filters/1", and None leaves just
            // ".../status/<SID>".
            if (filter != Filters.None)
            {
                make_route.Append("/filters/");
                make_route.Append((int)filter);
            }

            return parseHubStatusResponse(make_route.ToString());
        }

        public static IHubStatus getHubStatus()
        {
            return getHubStatusByFiler(Filters.None);
        }

        public static IHubStatus pauseHub()
        {
            return null;
        }
    }
}
