/*
 * Holds a status shaped like the hub's JSON: a numeric State and an optional nested PowerSettings
 * object. Each power flag reads as false when PowerSettings is absent. Internet availability is
 * taken from the local machine's network interfaces, not from the payload.
 */
using System;
using System.Net.NetworkInformation;

namespace NorvaVan.Server.Json
{
    internal class HubStatus : IHubStatus
    {
        public int State { get; set; }

        public PowerSettingsStatus PowerSettings { get; set; }

        bool IHubStatus.isReadModeEnabled()
        {
            return PowerSettings != null && PowerSettings.ReadyModeEnabled;
        }

        bool IHubStatus.isReadyModeInstalled()
        {
            return PowerSettings != null && PowerSettings.ReadyModeInstalled;
        }

        bool IHubStatus.highPerformanceEnabled()
        {
            return PowerSettings != null && PowerSettings.HighPerformanceEnabled;
        }

        public ServerState getServerState()
        {
            // Enum.ToObject doesn't validate its input, so a State with no matching ServerState
            // member comes back as an unnamed enum value and does not throw.
            return (ServerState)Enum.ToObject(typeof(ServerState), State);
        }

        bool IHubStatus.isInternetAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        bool IHubStatus.isUpdateAviable()
        {
            return false;
        }

        public class PowerSettingsStatus
        {
            public bool HighPerformanceEnabled { get; set; }

            public bool ReadyModeEnabled { get; set; }

            public bool ReadyModeInstalled { get; set; }
        }
    }
}
