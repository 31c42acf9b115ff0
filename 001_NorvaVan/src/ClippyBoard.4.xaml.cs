/*
 * Pairs this PC with a clipboard-sharing service and keeps the window's device and clip lists in
 * step with it. Pair requests are built from UserSettings, the machine and the current Windows
 * account, then sent to PAIR_POST_URL through m_ServerConnection, either awaited (processPairCall)
 * or on a separate thread (SendRecvAsync). Device panels live in deviceControlDictionary and
 * pairedControlDictionary, keyed by device id, and are changed on the Dispatcher thread. Incoming
 * clips are added one at a time under mClipLock, which keeps concurrent batches from adding the
 * same clip twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using NorvaVan;
using NorvaVan.Utilities;
using NorvaVan.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using NorvaVan.Utilities;
using System.Threading;
using System.Diagnostics;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Windows.Controls.Primitives;
using log4net;
using System.Security.Principal;
using System.Windows.Media.Effects;
using NorvaVanUtilities;
using CustomWindowLib;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for ClippyBoard.xaml
    /// </summary>
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        /// <summary>
        /// Sends a Put pair call; it finishes once the request thread has started, not when the
        /// service answers.
        /// </summary>
        private async Task startServerConnection()
        {
            await SendRecvAsync(PairCall.Put);
        }

        private async Task deviceExists(string deviceId)
        {
            // The delete call runs on the thread pool so the caller's thread is not blocked; the
            // device list is fetched again only when it reports true.
            bool retValue = await Task.Run(() => NorvaVan.Utilities.GlideClipboard.deleteDevice(deviceId, DeviceID));
            if (retValue == true)
                await m_ServerConnection.getDevices();
        }

        private async void processClips(IList<Clip> newClips)
        {
            m_log.Debug("----- FOUND CLIPS TO PROCESS -----");
            if (newClips != null && newClips.Count > 0)
            {
                // Awaiting an empty action at Normal priority lets UI work already queued at that
                // priority or higher run before the clips are checked.
                await this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)(() => { }));
                await Task.Run(async () =>
                {
                    // Each batch holds the lock for the whole loop, so a second batch sees the
                    // controls added by the first and skips those clips.
                    await mClipLock.WaitAsync();
                    try
                    {
                        foreach (Clip clip in newClips)
                        {
                            // A clip that already has a control is skipped, so a clip sent twice
                            // appears once.
                            if (FindClipControl(clip.clip_id) != null)
                                continue;

                            m_log.Debug(">>>>>>>> Adding " + clip.clip_id);
                            // addClip touches the window, so it runs on the Dispatcher; awaiting
                            // each call adds the clips in list order.
                            await this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                (Action)(() =>
                            {
                              addClip(clip, -1, false);
                            }));
                        }
                    }
                    finally
                    {
                        mClipLock.Release();
                    }
                });
            }
        }

        private async Task updateDevicesForUI(PairedInfo pairedInfo)
        {
            // Devices of type "hpc" get no panel; for any other type the old panels are removed
            // first, so createDevice does not leave a second copy.
            if (!String.Equals(pairedInfo.device_type, "hpc"))
            {
                await deleteDeviceForUI(pairedInfo.device_id);
                createDevice(pairedInfo);
            }
        }

        public async Task SendRecvAsync(PairCall type)
        {
            PairInfo pairInfo = await buildPairInfo();
            // Builds the request and then sends it on its own thread, without waiting for the
            // answer.
            SendRecvAsync(type, pairInfo);
        }

        /// <summary>
        /// Makes the pair call and waits for the service's answer, which gives this PC its device
        /// id and its pairing code.
        /// </summary>
        private async Task processPairCall(PairCall type)
        {
            // If the request throws, resultObj keeps its default value and TakeAnswer decides from
            // that, so the failure ends at the check below.
            PairCallResult result = new PairCallResult();
            result.requestObj = await buildPairInfo();
            result.requestObj.type = type;
            try
            {
                result.resultObj = await m_ServerConnection.sendRequest(NorvaVan.Utilities.Constants.PAIR_POST_URL, JsonHelper.Serialize(result.requestObj));
            }
            catch (Exception ex)
            {
                m_log.Error("processPairCall: " + ex.Message);
            }
            // With no device id or pairing code in the answer, nothing is saved and the pair panel
            // is left as it is.
            if (!result.TakeAnswer(UserSettings))
            {
                m_log.Debug("processPairCall: no device id or pairing code in the answer: " + result.resultObj);
                return;
            }
            // Settings are saved before DeviceID is copied from them, so the field and the stored
            // settings match.
            UserSettings.Save();
            DeviceID = UserSettings.DeviceID;
            // RefreshPairPanel changes controls, so it is queued on the Dispatcher thread.
            await Dispatcher.BeginInvoke(new Action(RefreshPairPanel));
        }

        /// <summary>
        /// The pair call's request, with this PC's pairing code, device id, address and account.
        /// </summary>
        private async Task<PairInfo> buildPairInfo()
        {
            // The server connection is started before the request is built, and DeviceID is
            // refreshed from the settings it reads.
            await m_ServerConnection.startServer();
            DeviceID = UserSettings.DeviceID;
            PairInfo pairInfo = new PairInfo();
            pairInfo.pairing_code = UserSettings.PairCode;
            pairInfo.device_type = Constants.MY_DEVICE_TYPE;
            pairInfo.mac_address = SystemInfo.GetMacAddress();
            pairInfo.friendly_name = System.Environment.MachineName.ToString();
            // The account is sent as the string form of the current Windows user's security
            // identifier.
            pairInfo.user_id = System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString();
            pairInfo.sandbox_location = Constants.GetSandboxDirectory();
            pairInfo.pair_mode = false;
            m_log.Debug("User ID is : " + pairInfo.user_id);
            pairInfo.pipe = NorvaVan.Utilities.GlidepipeConnectionUtil.PipeName;             
            return pairInfo;
     }
        /// <summary>
        /// The JSON is built on the calling thread and passed to the new thread as its start
        /// argument.
        /// </summary>
        private void SendRecvAsync(PairCall type, PairInfo info)
        {          
            info.type = type;
            string requestStr = JsonHelper.Serialize(info);
            Thread thread = new Thread(new ParameterizedThreadStart(new Action<object>((obj) => 
            {
                PairCallResult result = new PairCallResult();
                try
                {
                    result.requestObj = info;
                    Task<string> task = m_ServerConnection.sendRequest(NorvaVan.Utilities.Constants.PAIR_POST_URL, obj as string);                        
                    // Reading Result blocks only this worker thread; a failed request surfaces
                    // here as an exception and is logged by its message.
                    result.resultObj = task.Result;
                }
                catch (Exception ex)
                {
                    m_log.Error("SendRecvAsync: " + ex.Message);
                }
                
            })));

            thread.Start(requestStr);
            // Join waits at most one millisecond, so the caller goes on almost at once while the
            // thread waits for the answer.
            thread.Join(1);
        }
        private async Task pairMode()
        {
            await m_ServerConnection.startServer();
            DeviceID = UserSettings.DeviceID;
            PairInfo pairInfo = new PairInfo();
            pairInfo.pairing_code = UserSettings.PairCode;
            // Unlike buildPairInfo, this request uses the pair device type, empty MAC address and
            // name, and pair_mode set to true.
            pairInfo.device_type = Constants.PAIR_DEVICE_TYPE;
            pairInfo.mac_address = "";
            pairInfo.friendly_name = "";
            pairInfo.sandbox_location = Constants.GetSandboxDirectory();
            pairInfo.pair_mode = true;
            pairInfo.pipe = NorvaVan.Utilities.GlidepipeConnectionUtil.PipeName;
            pairInfo.user_id = System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString();
            SendRecvAsync(PairCall.Put, pairInfo);
        }

        private async Task unpairedEvent(PairedInfo pairedInfo)
        {
            // As in updateDevicesForUI, "hpc" devices have no panel to remove, but the paired
            // entry is deleted for every type.
            if (!String.Equals(pairedInfo.device_type, "hpc"))
                await deleteDeviceForUI(pairedInfo.device_id);
            deletePaired(pairedInfo);
        }

        private async Task deleteDeviceForUI(string device_id)
        {
            // A device with no entry on the board, such as a new one, has nothing to remove.
            pairedControlDictionary.TryGetValue(device_id, out PairedControl pairedControl);
            deviceControlDictionary.TryGetValue(device_id, out DeviceControl deviceControl);
            // Both controls must be present; if only one exists, neither is removed and both
            // dictionary entries stay.
            if (deviceControl != null && pairedControl != null)
            {
                // The controls and their dictionary entries are removed together on the Dispatcher
                // thread, so the dictionaries never name a control that is no longer on the board.
                await this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    (Action)(() =>
                    {
                        DeviceStack.Children.Remove(deviceControl);
                        SettingsView.DeviceStack.Children.Remove(pairedControl);
                        deviceControlDictionary.Remove(device_id);                        
                        pairedControlDictionary.Remove(device_id);
                    }));
            }
        }

        private void deleteClip(ClipControl cc)
        {
            // The delete uses the device id stored in UserSettings and the clip id held by the
            // control.
            GlideClipboard.deleteClip(UserSettings.DeviceID, cc.clip.clip_id);
        }

        private void updateBadge(string deviceName)
        {
            // With no control under this key, nothing happens; otherwise the badge is shown and
            // its count rises by one, for example from 2 to 3.
            if (!deviceControlDictionary.ContainsKey(deviceName))
                    return;
                deviceControlDictionary[deviceName].Badge.Visibility = Visibility.Visible;
                deviceControlDictionary[deviceName].device.badge++;

            
        }
    }
}
