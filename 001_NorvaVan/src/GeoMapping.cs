using System;
using System.Net.NetworkInformation;

using NorvaVanUtilities;

namespace NorvaVan
{
    /// <summary>
    /// The board, as the place that keeps the network state. It hears each connectivity reading
    /// through GeoMapping.L_NetPoller's ConnectivityRead, so nothing is called through this.
    /// </summary>
    public interface IGeoMappingStore
    {
    }

    public static class GeoMapping
    {
        public static NetPoller L_NetPoller { get; } = new NetPoller();
    }

    public class NetPoller
    {
        /// <summary>
        /// Raised with NetworkConectivityChangedArgs on the thread that read the connectivity.
        /// </summary>
        public event EventHandler ConnectivityRead;

        /// <summary>
        /// Reads whether a network is up now and hands the reading on.
        /// </summary>
        public void readConnectivity()
        {
            var args = new NetworkConectivityChangedArgs();
            args.Connected = NetworkInterface.GetIsNetworkAvailable();
            ConnectivityRead?.Invoke(this, args);
        }
    }
}
