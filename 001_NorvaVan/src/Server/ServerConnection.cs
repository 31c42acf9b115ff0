/*
 * Links the client to the hub service for the current Windows user. The constructor starts an
 * activity monitor whose messages reach receive, which passes them to handleServerEvent; that
 * method parses the JSON and raises the activity event. getClips and getDevices fetch their lists
 * on a pool thread and hand them to the registered handlers. Hub status is read by running
 * getHubStatus asynchronously, and asyncCallback raises the hub-state event. Pause and resume run
 * as fire-and-forget tasks. The factory returns one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Principal;
using Win32 = Microsoft.Win32;

using Newtonsoft.Json;

using NorvaVan.Utilities;
using log4net;

using NorvaVanUtilities;

namespace NorvaVan.Server {
    
    public class ServerConnection: IServerConnection {

        /// <summary>
        /// String form of the process token's user SID, handed to the activity monitor so it
        /// watches that account.
        /// </summary>
        private string currentSID;
        private static log4net.ILog m_log = log4net.LogManager.GetLogger(typeof(ServerConnection));
        /// <summary>
        /// Static, so all instances share it; its token is passed to the pause and resume tasks,
        /// and nothing shown cancels it.
        /// </summary>
        private static CancellationTokenSource m_cts = new CancellationTokenSource();
        
        /// <summary>
        /// Held as a delegate so that getHubStatus can be run through BeginInvoke and EndInvoke.
        /// </summary>
        Func<IHubStatus> getHubStatusDelegate = HubStatusHandler.getHubStatus;

        Func<string, GlideActivity> getGlideActivityDelegate = GlideActivityHandler.parseGlideActivityJson;

        private GlideActivityChangedDelegate m_glideActivityChanged;

        private DevicesChangedDelegate m_devicesChanged;

        private ClipsChangedDelegate m_clipsChanged;

        private HubStatusChangedDelagate m_hubStateChanged;

        private CurrentUserLinkedDelagate m_currentUserLinked;

        public ServerConnection() {

            // Gets the current user ID (not the name). If run via shell with run as administrator, it will return the 
            // administrator's SID not the logged-in user's one

            currentSID = WindowsIdentity.GetCurrent().User.ToString();

            m_log.Debug(LOG_MESSAGES.MSG_SERVER_CONNECTION_SESSION_SID + this.currentSID);

            // receive is the monitor's callback, so each message it delivers is routed through
            // handleServerEvent.
            GlideActivityHandler.StartActivityMonitor(this.receive, this.currentSID);
        }

        /// <summary>
        /// Stops the monitor only when the garbage collector finalizes this object.
        /// </summary>
        ~ServerConnection() {
            GlideActivityHandler.StopActivityMonitor();
        }

        public async Task startServer() {
            m_log.Debug(LOG_MESSAGES.MSG_SERVER_CONNECTION_START_SERVER);

            await Task.Run(() => {
                GlideActivityHandler.StartMonitor();
            });
        }

        public async Task getClips() {
            m_log.Debug(LOG_MESSAGES.MSG_SERVER_CONNECTION_GET_CLIPS);

            List<Clip> lc = await Task.Run<List<Clip>>(async () => await GlideClipboard.getClips());

            // Invoked without a null check, so a ClipsChangedHandler must be set before this is
            // called; getDevices has the same requirement.
            m_clipsChanged(lc);
        }

        public async Task getDevices() {
            m_log.Debug(LOG_MESSAGES.MSG_SERVER_CONNECTION_GET_DEVICES);

            List<PairedInfo> dc = await Task.Run<List<PairedInfo>>(async () => await GlideClipboard.getDevices());

            m_devicesChanged(dc);
        }

        public async Task<string> sendRequest(string url, string request) {
            m_log.Debug(LOG_MESSAGES.MSG_SERVER_CONNECTION_SEND_REQUEST + url);

            // A new client is made for each call and disposed once the body is read; the status
            // code is not checked, so the body is returned whatever the response.
            using (var client = new System.Net.Http.HttpClient()) {
                var response = await client.PostAsync(url, new System.Net.Http.StringContent(request, System.Text.Encoding.UTF8, "application/json"));
                return await response.Content.ReadAsStringAsync();
            }
        }

        public GlideActivityChangedDelegate GlideActivityChangedHandler
        {
            // Assigning combines with +=, so each assignment adds a subscriber rather than
            // replacing one; the getter returns the combined delegate. The other three handler
            // properties work the same way.
            set { m_glideActivityChanged += value; }
            get { return m_glideActivityChanged; }
        }

        public HubStatusChangedDelagate HubStatusChangedHandler
        {
            set { m_hubStateChanged += value; }
            get { return m_hubStateChanged; }
        }

        public DevicesChangedDelegate DevicesChangedHandler
        {
            set { m_devicesChanged += value; }
            get { return m_devicesChanged; }
        }

        public ClipsChangedDelegate ClipsChangedHandler
        {
            set { m_clipsChanged += value; }
            get { return m_clipsChanged; }
        }

        public void receive(string msg) {
            handleServerEvent(msg);
        }

        // Triggers the server state event
        void IServerConnection.sync() {
            // Runs getHubStatus on a pool thread; asyncCallback is invoked when it finishes, so
            // handlers are raised off the calling thread.
            getHubStatusDelegate.BeginInvoke(asyncCallback, null);

        }

        // Triggers the server state event
        public void getServerStatus() {
            getHubStatusDelegate.BeginInvoke(asyncCallback, null);
        }

        void IServerConnection.pauseService() {
            Task.Factory.StartNew<bool>(() => HubStatusHandler.pauseService(), m_cts.Token);
        }

        void IServerConnection.ressumeService() {
            Task.Factory.StartNew<bool>(() => HubStatusHandler.resumeService(), m_cts.Token);
        }

        public void handleServerEvent(string sjson) {
            m_log.Debug(LOG_MESSAGES.MSG_SERVER_CONNECTION_SERVER_EVENT + sjson);
            try {

                // A null message or missing subscriber skips parsing entirely; parse errors and
                // handler exceptions fall into the catch below.
                if (m_glideActivityChanged != null && sjson != null) {
                    m_glideActivityChanged(GlideActivityHandler.parseGlideActivityJson(sjson));
                }

            } catch (Exception ex) {
                // Parse and handler failures are logged as errors.
                m_log.Error(LOG_MESSAGES.MSG_ERROR_SERVER_EVENT_HANDLER + ex.Message);
            }
        }

        private void syncCallback(IAsyncResult res) {
            try {
                m_log.Debug(LOG_MESSAGES.MSG_SYNCING_START);
            } catch (NullReferenceException) {
            }
        }

        private void handleGlideActivityesult(IAsyncResult ar) {
            // If the delegate field is null, ga is null and subscribers receive null.
            GlideActivity ga = getGlideActivityDelegate?.EndInvoke(ar);
            // call the main event
            if (m_glideActivityChanged != null)
                m_glideActivityChanged(ga);
        }

        private void asyncCallback(IAsyncResult ar) {
            try {

                // EndInvoke rethrows any exception raised in getHubStatus, which the catch below
                // logs.
                IHubStatus ga = getHubStatusDelegate.EndInvoke(ar);
                if (m_hubStateChanged != null) {
                    m_hubStateChanged(ga);
                }
            } catch (Exception e) {
                m_log.Error(LOG_MESSAGES.MSG_SERVER_GETHUBSTATUS_ERROR + e.Message);
            }
        }

    }

    public class ServerConnectionFactory {
        static ServerConnection m_ServerConnection;
        public static IServerConnection getServerConnection() {
            // Created on first call and reused afterwards, so the constructor's monitor start runs
            // once through this path.
            if (m_ServerConnection == null) {
                m_ServerConnection = new ServerConnection();
            }
            return m_ServerConnection;
        }
    }
}
