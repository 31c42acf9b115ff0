using System;
using System.Threading.Tasks;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using NETWORKLIST;

namespace NorvaVanUtilities
{
    public class NetworkConectivityChangedArgs:EventArgs
    {
        public bool Connected;
    }
    /// <summary>
    /// Registers for network connectivity events. The provided callback is called when the net connectivity
    /// changes. Uses the INetworkListManager interface.
    /// </summary>
    public class NetworkChangeHandler : INetworkListManagerEvents
    {
        private INetworkListManager m_NetListMgr;
        private IConnectionPoint m_EventConnectionPoint;
        /// <summary>
        /// Stays 0 when registration fails, which the finalizer uses to skip Unadvise.
        /// </summary>
        private int m_cookie;

        public event EventHandler NetworkContectivityChanged;

        /// <summary>
        /// Constructor for new network change handler. 
        /// </summary>
        /// <param name="callback">The registered callback is triggered when the net connectivity changes.
        /// Returns whether connected to a network or not.
        /// </param>
        public NetworkChangeHandler(EventHandler callback)
        {
            m_NetListMgr = (NetworkListManager)Activator.CreateInstance(
                                                          Marshal.GetTypeFromCLSID(new Guid(Constants.NetworkListManager)));

            NetworkContectivityChanged += callback;

            RegisterEvent();
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~NetworkChangeHandler()
        {
            try
            {
                if (m_cookie != 0)
                {
                    // Runs on the finalizer thread, and failures are swallowed so they cannot
                    // crash finalization.
                    m_EventConnectionPoint.Unadvise(m_cookie);
                }
            }
            catch (Exception)
            { // doesn't matter
            }
        }

        /// <summary>
        /// Registers for network connectivity events.
        /// </summary>
        private void RegisterEvent()
        {
            try
            {
                IConnectionPointContainer pContainer =
                                      (IConnectionPointContainer)m_NetListMgr;
                Guid IID_INetworkListManagerEvents =
                    typeof(INetworkListManagerEvents).GUID;
                pContainer.FindConnectionPoint(ref IID_INetworkListManagerEvents,
                                                 out m_EventConnectionPoint);
                // Advise hands a reference to this object to the COM side, so the handler stays
                // reachable while the subscription lasts.
                m_EventConnectionPoint.Advise(this, out m_cookie);
            }
            catch (Exception)
            {
                Console.Write(WindowsNativeMethod.GetLastError());
            }
        }

        /// <summary>
        /// Callback when handler gets triggered by COM+ code.
        /// Returning whether connected to a network or not.
        /// </summary>
        /// <param name="newConnectivity">Whether connected to a network or not</param>
        public void ConnectivityChanged(NLM_CONNECTIVITY newConnectivity)
        {
            var handler = NetworkContectivityChanged;
            if (handler != null)
            {
                // Raised on a worker thread so subscribers never block the COM notification call;
                // handlers must do their own thread marshalling.
                Task.Run(() => {
                    var args = new NetworkConectivityChangedArgs();
                    // Any connectivity flag other than the no-traffic ones, including local-only
                    // access, counts as connected.
                    args.Connected = ((newConnectivity & ~(NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV4_NOTRAFFIC | NLM_CONNECTIVITY.NLM_CONNECTIVITY_IPV6_NOTRAFFIC)) != 0);
                    handler(this, args);
                });
            }
        }
    }
}
