using log4net;
using Microsoft.WindowsAPICodePack.Net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorvaVanUtilities
{
    public class NetworkListManagerWrapper
    {
        log4net.ILog m_log = LogManager.GetLogger(typeof(NetworkListManagerWrapper));

        /// <summary>
        /// Both maps hold the same Network objects; a name seen again replaces the earlier entry,
        /// and entries are never removed.
        /// </summary>
        private Dictionary<Guid, Network> m_NetworkGuidMap;
        private Dictionary<string, Network> m_NetworkNameMap;

        /// <summary>
        /// Constructor to initialize the network name/guid map.
        /// </summary>
        public NetworkListManagerWrapper()
        {
            m_NetworkGuidMap = new Dictionary<Guid, Microsoft.WindowsAPICodePack.Net.Network>();
            m_NetworkNameMap = new Dictionary<string, Microsoft.WindowsAPICodePack.Net.Network>();

            InitNetworkNamesMap();
        }

        /// <summary>
        /// Method to update the network name/guid map
        /// </summary>
        /// <param name="network"></param>
        private void UpdateNetworkMap(Network network)
        {
            m_log.Debug("UpdateNetworkMap: network: " + network.Name);
            m_NetworkGuidMap[network.NetworkId] = network;
            m_NetworkNameMap[network.Name] = network;
        }

        /// <summary>
        /// Method to decide whether the network is public / private
        /// 0 - Public
        /// Others - private
        /// </summary>
        /// <param name="network"></param>
        /// <returns></returns>
        private bool IsPublicNetwork(Network network)
        {
            // Category 0 is treated as public; every other category, including
            // domain-authenticated, counts as not public.
            return (network.Category == 0);
        }

        /// <summary>
        /// Method to initialize the network name / guid map
        /// </summary>
        private void InitNetworkNamesMap()
        {
            m_log.Debug("Entered InitNetworkNamesMap");
            // Only networks with a current connection are added, so a known but disconnected
            // network is missing until it connects.
            foreach (var conn in NetworkListManager.GetNetworkConnections().ToList())
            {
                Network network = conn.Network;
                UpdateNetworkMap(network);
            }
            m_log.Debug("Exited InitNetworkNamesMap");
        }

        /// <summary>
        /// Method to find whether the SSID is a public one or private one. This method will
        /// refresh the network name/guid map incase it doesn't find the required SSID. This
        /// is to accomodate the timing delays between network profile Public and network
        /// profile/ OrbitApp load. i.e. if SSID is set in public network profile and orbit app
        /// is loaded after that SSID update NLM can still return that SSID as Private network.
        /// To avoid that we are going to update SSID/Guid map again if we don't find the required
        /// SSID
        /// </summary>
        /// <param name="networkName">Name of the network</param>
        /// <returns></returns>
        public bool IsNetworkTypePublic(string networkName)
        {
            m_log.Debug("Entered IsNetworkTypePublic - networkName: " + networkName);
            Network network = null;

            try
            {
                m_log.Debug("Entered try");
                // A null networkName throws from ContainsKey and is reported as not public through
                // the catch below.
                if (m_NetworkNameMap.ContainsKey(networkName))
                {
                    network = m_NetworkNameMap[networkName];
                }
                else
                {
                    //Update the Name/Guid map in case it didn't find a network name
                    InitNetworkNamesMap();

                    if (m_NetworkNameMap.ContainsKey(networkName))
                    {
                        m_log.Debug("entered reinit");
                        network = m_NetworkNameMap[networkName];
                    }
                }


                if (network != null)
                {
                    m_log.Debug("IsNetworkTypePublic returning isPublic: ");
                    return IsPublicNetwork(network);
                }
            }
            catch (Exception ex)
            {
                m_log.Error(ex.Message);
                // Any failure, including an unknown name, reads as not public, so callers treat
                // unknown networks as private.
                return false;
            }
            m_log.Debug("IsNetworkTypePublic RETURNING FALSE....");
            return false;
        }

        public bool SetNetworkProfileToPrivate(string networkName)
        {
            // Only names already in the map can be changed; unlike IsNetworkTypePublic, this does
            // not refresh the map on a miss.
            if (networkName == null)
            {
                return false;
            }

            if (m_NetworkNameMap.ContainsKey(networkName))
            {
                // Setting the category writes to the system profile and may need administrator
                // rights; any exception reaches the caller.
                m_NetworkNameMap[networkName].Category = NetworkCategory.Private;
                return true;
            }
            return false;
        }
      
    }


    public class NetworkChangeEventArgs : EventArgs
    {
        private readonly string m_NetworkName;
        private readonly bool m_IsPublic;

        public NetworkChangeEventArgs(string networkName, bool isPublic)
        {
            m_NetworkName = networkName;
            m_IsPublic = isPublic;
        }

        public string GetNetworkName()
        {
            return m_NetworkName;
        }

        public bool IsPublicNetwork()
        {
            return m_IsPublic;
        }
    }
}
