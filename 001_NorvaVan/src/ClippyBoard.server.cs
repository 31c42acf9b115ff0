using System;
using System.Threading.Tasks;

using NorvaVan.Server;
using NorvaVan.Utilities;

using NorvaVanUtilities;

using CustomWindowLib;

namespace NorvaVan
{
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        /// <summary>
        /// Raised on a pool thread for each message on the program's pipe. Each kind goes to its
        /// handler; the handlers that touch controls are queued on the dispatcher.
        /// </summary>
        private void glideActivityChanged(GlideActivity glideActivity)
        {
            m_log.Debug("glideActivityChanged type: " + glideActivity.type);

            // The explorer's "send to" message holds only the files.
            if (glideActivity.filesToAdd != null)
            {
                Dispatcher.BeginInvoke(new Action<string[]>(addSentToFiles), new object[] { glideActivity.filesToAdd });
                return;
            }

            switch (glideActivity.type)
            {
                case GlideActivity.CLIP_RECEIVED:
                    Dispatcher.BeginInvoke(new Action<string>(OnClipReceived), glideActivity.featureJSON);
                    break;
                case GlideActivity.CANVAS_SYNC:
                    // Only reports to analytics, on a pool thread of its own.
                    processCanvasSync(glideActivity);
                    break;
                case GlideActivity.PAIR_REQUEST:
                    Dispatcher.BeginInvoke(new Func<Task>(ProcessPairRequest));
                    break;
                case GlideActivity.INITIALIZE_SERVICE_SERVERS:
                    // On the UI thread, one thread alone reads and sets its in-progress flag.
                    Dispatcher.BeginInvoke(new Func<Task>(Server_OnInitializeServiceServers));
                    break;
                case ServerEvent.REFRESH_TUMBNAILS:
                    Dispatcher.BeginInvoke(new Action(mClipTypeCollection.RedoVirtualization));
                    break;
                case ServerEvent.REFRESH_USERS:
                    Dispatcher.BeginInvoke(new Func<Task>(OnPairedDevicesRefresh));
                    break;
                case ServerEvent.REFRESH_HUB_STATUS:
                    m_ServerConnection.sync();
                    break;
                case ServerEvent.CURRENT_USER_LINKED:
                    Dispatcher.BeginInvoke(new Func<Task>(OnPost));
                    break;
                default:
                    m_log.Debug("No handler for activity type: " + glideActivity.type);
                    break;
            }
        }

        /// <summary>
        /// Adds the files sent from the explorer as clips, as a drop of files does.
        /// </summary>
        private void addSentToFiles(string[] files)
        {
            GlideClipboard.error_codes result = GlideClipboard.processFileDrops(files, UserSettings.DeviceID, ClipPosted, clip_action.SendTo);
            if (result != GlideClipboard.error_codes.Success)
            {
                ShowError(result);
            }
        }

        /// <summary>
        /// Raised on a pool thread when a network address changes; the discoverability banner looks
        /// again at whether the network is public.
        /// </summary>
        private void NetworkChanged(object sender, EventArgs e)
        {
            CheckNetworkIsNotPublic();
        }

        /// <summary>
        /// Runs on the UI thread once the network is back: checks again that it is not public, then
        /// fetches the devices and clips that changed meanwhile.
        /// </summary>
        private async Task OnNetworkRestored()
        {
            await ConfirmNetworkIsNotPublic();
            await m_ServerConnection.getDevices();
            await m_ServerConnection.getClips();
        }

        /// <summary>
        /// Offers to make the named network private when it is public; an empty name stands for the
        /// network this PC is connected to. Runs on the UI thread, reading the network list off it.
        /// </summary>
        private async Task NetworkStateUpdate(string networkName)
        {
            if (string.IsNullOrEmpty(networkName))
            {
                networkName = await Task.Run(() => Orbit6_UI.getConnectedNetworkName());
            }

            // Window_Loaded makes the network list only after its first check; the dialog's
            // Disconnect button makes the network private through it.
            if (m_NetworkListManager == null)
            {
                m_NetworkListManager = new NetworkListManagerWrapper();
            }
            NetworkListManagerWrapper networkList = m_NetworkListManager;
            if (await Task.Run(() => networkList.IsNetworkTypePublic(networkName)))
            {
                ShowPublicNetworkDialog(networkName);
            }
        }
    }
}
