using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Net.Http;

using NorvaVan.Dialogs;
using NorvaVan.Properties;
using NorvaVan.Utilities;
using WindowsNativeMethod = NorvaVan.Utilities.WindowsNativeMethod;
using NorvaVan.VisualElements;

using NorvaVanUtilities;


using System.Windows.Forms;
using CustomWindowLib;

using System.IO.Pipes;
using Microsoft.Win32;

using Newtonsoft.Json;

namespace NorvaVan
{
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        private enum WindowMode : int
        {
            FirstLaunch = 0,
            Closed = 1,
            Minimized = 2,
            Maximized = 3,
            Settings = 4,
        }

        async private void DeviceListStateUpdate(IList<PairedInfo> pairedInfos)
        {
            if (pairedInfos != null)
            {
                var deviceUpdates = await mDeviceManager.SyncDeviceList(pairedInfos);

                //remove
                foreach (PairedInfo pinfo in deviceUpdates.removed)
                {
                    await unpairedEvent(pinfo);
                }

                //add
                foreach (PairedInfo pinfo in deviceUpdates.added)
                {
                    await updateDevicesForUI(pinfo);
                }
            }
        }

        async private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //log the initilization
#if DEBUG
            m_log.Debug(Properties.Resources.ApplicationLoadedDebugMessage);
#else            
            m_log.Debug(Properties.Resources.ApplicationLoadedMessage);
#endif

            //set loaded flag
            m_WindowLoaded = true;

            //set height
            custom_height = UserSettings.CustomHeight;

            //set startup state
            if (App.L_Resource.getTouchPoint() == touch_point.AutoStart)
            {
                setAutoStartState();
            }
            else
            {
                UserSettings.WindowState = WindowMode.Maximized.ToString();
                UserSettings.Save();
                UserSettings.Reload();
            }

            //initialize updatecontrol            
            initializeUpdateControl();

            //initialize tiles
            initializeTiles();

            //initialize window state
            if (!hidden_active)
            {
                openApp(true);
            }
            else
            {
                this.Hide();
            }

            if (UserSettings.TestMode)
            {
                SettingsView.testMode = true;
            }

            Task.Run(() =>
            {
                //Go to sleep
                Thread.Sleep(5000);

                //review event
                Views.Review.reivewApplication();
            });

            this.Activated += ClippyBoard_Activated;
            this.Deactivated += ClippyBoard_Deactivated;

            //determine platform type
            Task.Run(() => determinePlatformType());

            //init device view
            internetDetected = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();

            //Determine if we are in setup mode
            if (internetDetected && !UserSettings.FirstUseComplete)
            {
                pairControl.pollWifi(true);
                await NetworkStateUpdate(string.Empty);
                Task.Run(() => startServerConnection());
            }

            //set
            if (appsControl.Visibility == System.Windows.Visibility.Visible && !UserSettings.FirstUseComplete)
            {
                Task.Run(() => { this.SettingsView.showConfiguration(); });
            }

            // Register for network status change notification
            m_NetworkListManager = new NetworkListManagerWrapper();

            m_log.Debug(Properties.Resources.ApplicationLoaded_Post_InitializationDebugMessage);
        }

        async private void sleepTime()
        {
            try
            {
                Settings s = UserSettings;
                double timeDelta = await NistTimeServer.getTimeDelta();
                s.TimeDelta = timeDelta;
                s = null;


                UserSettings.Save();
            }
            catch (Exception ex)
            {
                m_log.Error("Unable to update the time delta: " + ex.Message);
            }
        }

        async private void ClippyBoard_Activated(object sender, EventArgs e)
        {
            bool b = WindowsNativeMethod.ApplicationIsActivated();
            ClippyBoard.m_log.Debug(string.Concat(new object[] { "ClippyBoard_Activated", sender.ToString(), "ClippyBoard_Activated CHECK: ", b.ToString(), " uppy to: ", this.WindowState }));

            if (this.WindowState == WindowState.Minimized && b)
            {
                this.WindowState = WindowState.Normal;
                showMaximized();

                ClippyBoard.m_log.Debug("windows native check maxed");
            }
            else if (this.WindowState == WindowState.Normal && !b)
            {
                ClippyBoard.m_log.Debug(this.Title + " was not the active window");
                WindowsNativeMethod.SetForegroundWindow(WindowsNativeMethod.FindWindow("ClippyBoard", this.Title));
            }
            else if (this.WindowState == WindowState.Normal && b)
            {
                return;

            }

            ClippyBoard.m_log.Debug("ClippyBoard_Activated MAXED UP");

            await refreshView();

            refreshTimer.Start();
            this.m_ActivityTimer.Start();
        }

        async private void MetroWindow_Activated_1(object sender, EventArgs e)
        {
            await refreshView();
            refreshTimer.Start();
            this.m_ActivityTimer.Start();
        }
    }
}
