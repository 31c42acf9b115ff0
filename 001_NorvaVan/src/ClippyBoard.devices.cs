using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NorvaVan.Utilities;
using CustomWindowLib;

namespace NorvaVan
{
    /// <summary>
    /// Devices and pairing: the server's device list on the board and in the settings list, the
    /// PIN screen, and the steps of a pairing.
    /// </summary>
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        private enum PairMode
        {
            FirstLaunch
        }

        /// <summary>
        /// The server connection's device list, raised on whatever thread read it.
        /// </summary>
        private void devicesListChanged(List<PairedInfo> pairedInfos)
        {
            DeviceListStateUpdate(pairedInfos);
        }

        /// <summary>
        /// Adds the device to the board and to the settings list, both keyed by its id, and
        /// keeps the saved device list in step. Safe to call from any thread.
        /// </summary>
        private void createDevice(PairedInfo pairedInfo)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Device device = new Device();
                device.name = pairedInfo.friendly_name;
                device.id = pairedInfo.device_id;
                device.type = pairedInfo.device_type;

                DeviceControl deviceControl = new DeviceControl();
                deviceControl.device = device;
                deviceControl.Header.Text = device.name;

                PairedControl pairedControl = new PairedControl();
                pairedControl.Header.Text = device.name;
                pairedControl.Disconnect.Tag = device.id;
                pairedControl.Disconnect.MouseLeftButtonDown += PairedControl_Disconnect_MouseLeftButtonDown;

                DeviceStack.Children.Add(deviceControl);
                SettingsView.DeviceStack.Children.Add(pairedControl);
                deviceControlDictionary[device.id] = deviceControl;
                pairedControlDictionary[device.id] = pairedControl;
                saveDeviceList();
            }));
            Task.Run(() => GlideClipboard.Tracker().sendPairedDevices(pairedInfo.friendly_name));
        }

        /// <summary>
        /// Runs once the device has left the board: the saved device list loses it too.
        /// </summary>
        private void deletePaired(PairedInfo pairedInfo)
        {
            Dispatcher.Invoke(new Action(saveDeviceList));
            Task.Run(() => GlideClipboard.Tracker().sendUnpair(pairedInfo.friendly_name));
        }

        /// <summary>
        /// The saved device list (the Devices setting, which the pairing limit counts) becomes the
        /// ids of the devices in the settings list. Runs on the UI thread.
        /// </summary>
        private void saveDeviceList()
        {
            StringCollection devices = new StringCollection();
            devices.AddRange(pairedControlDictionary.Keys.ToArray());
            UserSettings.Devices = devices;
            UserSettings.Save();
        }

        /// <summary>
        /// The settings list's Disconnect: the server forgets the device, and the device list read
        /// after that takes it off the board and the settings list.
        /// </summary>
        private async void PairedControl_Disconnect_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            GlideClipboard.Tracker().sendSettingsClicked(settings_action.DisconnectDevice, SettingsView.access);
            // deviceExists deletes for this PC's id, as saved from the Post pair call's answer.
            DeviceID = UserSettings.DeviceID;
            await deviceExists((string)((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// true puts the board's device panel back in place of the pairing screens; false clears
        /// it away for them.
        /// </summary>
        private void togglePairPhone(bool show)
        {
            DevicePanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            if (show)
            {
                appsControl.Visibility = Visibility.Collapsed;
                pairControl.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The pair mode decides where GoBack on the PIN screen returns: from a first-launch
        /// pairing it returns to the app-install screen.
        /// </summary>
        private void SetPairMode(PairMode mode)
        {
            switch (mode)
            {
                case PairMode.FirstLaunch:
                    last_window_state = ViewState.FirstLaunch;
                    break;
            }
        }

        /// <summary>
        /// Shows this PC's pairing code on the PIN screen.
        /// </summary>
        private async Task UpdatePairControl()
        {
            await Dispatcher.BeginInvoke(new Action(() =>
            {
                pairControl.Pin.Text = UserSettings.PairCode;
            }));
        }

        /// <summary>
        /// Readies the PIN screen for a pairing with the given code; an empty code keeps the one
        /// this PC has.
        /// </summary>
        private async Task OpenPairDevicePanel(string pairCode)
        {
            if (!String.IsNullOrEmpty(pairCode))
            {
                UserSettings.PairCode = pairCode;
            }
            await UpdatePairControl();
        }

        /// <summary>
        /// A pairing made from the phone shows up in the server's device list, so the list is read
        /// again.
        /// </summary>
        private async Task remotePair()
        {
            await m_ServerConnection.getDevices();
        }

        /// <summary>
        /// A pair request refreshes the PIN screen if it is open.
        /// </summary>
        private async Task handlePairRequest()
        {
            await Dispatcher.BeginInvoke(new Action(RefreshPairPanel));
        }

        /// <summary>
        /// With the first pairing done, later starts skip the first-use screens.
        /// </summary>
        private void finishRegistration()
        {
            UserSettings.FirstUseComplete = true;
            UserSettings.Save();
        }

        /// <summary>
        /// Once paired, the board comes back in place of the pairing screens and the PIN screen
        /// stops its network checks.
        /// </summary>
        private void updatePairedState()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                pairControl.pollWifi(false);
                togglePairPhone(true);
            }));
        }

        /// <summary>
        /// The board shows the not-connected notice while this PC registers with the service again
        /// and reads the device list anew.
        /// </summary>
        private async void reconnectPCtoDeviceAndShowDisconnected()
        {
            ShowError(GlideClipboard.error_codes.NotNetwork);
            await startServerConnection();
            await m_ServerConnection.getDevices();
        }
    }
}
