using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace NorvaVan.Utilities
{
    public static class SystemInfo
    {
        /// <summary>
        /// The hardware address of the first working network adapter other than loopback, as
        /// hex digits without separators (e.g. 001A2B3C4D5E); empty when there is none.
        /// </summary>
        public static string GetMacAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up
                            && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .FirstOrDefault(address => !String.IsNullOrEmpty(address)) ?? String.Empty;
        }
    }
}
