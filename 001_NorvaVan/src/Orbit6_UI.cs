using System.Linq;

using Microsoft.WindowsAPICodePack.Net;

namespace NorvaVan
{
    public static class Orbit6_UI
    {
        /// <summary>
        /// The name of the network this PC is connected to, as NetworkListManagerWrapper names its
        /// networks (the first connection's network); null when there is none.
        /// </summary>
        public static string getConnectedNetworkName()
        {
            return NetworkListManager.GetNetworkConnections().Select(connection => connection.Network.Name).FirstOrDefault();
        }
    }
}
