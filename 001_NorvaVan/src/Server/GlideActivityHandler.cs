using NorvaVanUtilities;
using Newtonsoft.Json;

namespace NorvaVan.Server
{
    public static class GlideActivityHandler
    {
        /// <summary>
        /// A null input returns null instead of reaching the deserializer.
        /// </summary>
        public static GlideActivity parseGlideActivityJson(string json)
        {
            if (json == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<GlideActivity>(json);
        }

        /// <summary>
        /// Opens the program's pipe, named after the user's SID, and hands each message read from
        /// it to receive on a pool thread.
        /// </summary>
        public static void StartActivityMonitor(System.Action<string> receive, string sid)
        {
            NorvaVan.Utilities.GlidepipeConnectionUtil.Initialize(new NorvaVan.Utilities.GlidepipeConnectionUtil.ReceiveHandler(receive), sid);
        }

        public static void StopActivityMonitor()
        {
            NorvaVan.Utilities.GlidepipeConnectionUtil.Destroy();
        }

        /// <summary>
        /// Waits, up to the pipe's timeout, until the service takes connections.
        /// </summary>
        public static void StartMonitor()
        {
            NorvaVan.Utilities.GlidepipeConnectionUtil.CheckIfPipeIsReady();
        }
    }
}
