/*
 * Code-behind for the clipboard window, covering several UI paths that share the window's state
 * flags. Touch events are forwarded to the app's touch manager. Manual resizes are saved to user
 * settings. An update check decides whether to offer getting the HPSA app, show an update
 * indicator, or do nothing. Clearing, drag-and-drop, device and network events and pair-panel
 * clicks each pass on to helper methods declared elsewhere in the partial class. Flags such as
 * gettingHPSA, m_temporaryResize and updateNotificationSeen carry state between calls, so the
 * order in which handlers run changes what they do.
 */
using NorvaVan.Server;
using NorvaVanUtilities;
using log4net;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for ClippyBoard.xaml
    /// </summary>
    public partial class ClippyBoard : CustomWindowLib.CustomWindow, IGeoMappingStore
    {
        // Member Data
        private static readonly ILog m_log = LogManager.GetLogger("ClippyBoard.xaml.cs");

        private static readonly int desired_height = 792;  // height where we have something to resize

        private static readonly int reserved_height = 130; // required congrats window + settings view + arrow height

        private void Devices_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The Congrats tip can be triggered by double-clicking the device list only when test
            // mode is on; otherwise the double-click does nothing.
            if(UserSettings.TestMode)
            {
                ShowTip(GlideTip.tip.Congrats);
            }
        }
        
        private void ScrollViewer_PreviewTouchMove(object sender, TouchEventArgs e)
        {
            // GetTouchPoint(this) gives coordinates relative to this window, so the touch manager
            // receives window-space positions for down, move and up alike.
            TouchPoint point = e.GetTouchPoint(this);
            System.Windows.Point p = new System.Windows.Point();
            p.X = point.Position.X;
            p.Y = point.Position.Y;
            App.L_Resource.getTouchManager().TouchMove(p);
        }

        private void ScrollViewer_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(this);
            System.Windows.Point p = new System.Windows.Point();
            p.X = point.Position.X;
            p.Y = point.Position.Y;
            App.L_Resource.getTouchManager().TouchUp(p);
        }

        private void ScrollViewer_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            TouchPoint point = e.GetTouchPoint(this);
            System.Windows.Point p = new System.Windows.Point();
            p.X = point.Position.X;
            p.Y = point.Position.Y;
            App.L_Resource.getTouchManager().TouchDown(p);
        }

        private void ClipWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Size changes are ignored before the window has loaded, while the settings view is
            // loaded, and for one resize flagged as temporary. m_temporaryResize is a one-shot
            // flag: the first SizeChanged it suppresses clears it, so the next real resize is
            // saved again.
            if (!m_WindowLoaded || m_SettingsViewLoaded ||  m_temporaryResize)    {
                if (m_temporaryResize) {
                    m_temporaryResize = false;
                }
                return;
            }

            // The height is saved on every qualifying size change, but only once first use is
            // complete, so resizes during first use never overwrite the stored custom height.
            if (UserSettings.FirstUseComplete) {
                custom_height = this.Height;
                UserSettings.CustomHeight = this.Height;
                UserSettings.Save();
            }
        }

        //
        // Set error message off as needed
        //
        private void errorMessage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Once set, the dismissal flag stays true here; marking the event handled stops the
            // click from bubbling to parent elements.
            if (!m_UserDismissedNetworkError) {
                m_UserDismissedNetworkError = true;
            }
            e.Handled = true;
        }

        private void ClipPanel_Loaded(object sender, RoutedEventArgs e)
        {
            LoadClips();
        }

        #region Getting Update from server and installing update

        private async void ShowGetHPSADialogAsync()
        {
            // The dialog must be created on the UI thread, so it is queued on the dispatcher and
            // the returned operation is awaited.
            await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(ShowGetHPSADialog));
        }

        private void ShowGetHPSADialog()
        {
            NorvaVan.Utilities.GlideClipboard.Tracker().windowViewed(NorvaVan.Utilities.screens.OrbitUpdateScreen);
            NorvaVan.Utilities.GlideClipboard.Tracker().SendGetHPSA_Badge(UpdateInfo.forced);

            // gettingHPSA stays true for as long as the modal dialog is open, because ShowDialog
            // blocks until it closes; CheckUpdateStatus reads the flag so it does not start a
            // second dialog.
            gettingHPSA = true;

            GetHPSADialog getHPSA = new GetHPSADialog();
            getHPSA.UpdateAvailable = UpdateInfo.available;
            getHPSA.UpdateForced = UpdateInfo.forced;
            // The dialog copies the window's size and is centered on it as its owner.
            getHPSA.Height = this.Height;
            getHPSA.Width = this.Width;
            getHPSA.Owner = this;
            getHPSA.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            getHPSA.ShowDialog();

            gettingHPSA = false;
        }

        private async void CheckUpdateStatus()
        {
            m_log.Debug(gv.baz(28135) + updateDownloaded.ToString() + gv.baz(28149) + UpdateInfo.forced.ToString() + gv.baz(28164) + UpdateInfo.available.ToString());

            // Each return below is a gate, checked in order. Example: if HPSA is installed,
            // nothing is downloaded and the update is not forced, the method stops at the second
            // gate. If an update is available, HPSA is missing and no dialog is open, it starts
            // getting HPSA and stops.
            if (m_GlideToolTipManager.IsShowingTip)
                return;

            bool HPSA_Installed = App.L_Resource.isHPSA_Installed();
            // The installed status is reported on the thread pool without awaiting, so analytics
            // never delays the checks that follow.
            Task.Run(() => NorvaVan.Utilities.GlideClipboard.Tracker().sendHPSAInstalled(HPSA_Installed));

            if (HPSA_Installed && !updateDownloaded && !UpdateInfo.forced)
                return;

            if (UpdateInfo.available && !HPSA_Installed && !gettingHPSA)
            {
                m_log.Debug(gv.baz(28202));
                if (!gettingHPSA)
                    StartGetHPSA();
                return;
            }

            // Past this point HPSA is installed or no update is available, so the method only
            // continues once analysis has finished, the update control has not been dismissed, an
            // update is available and it is not already being applied.
            if (!updateAnalysisComplete || updateControl.isDismissed || !UpdateInfo.available)
                return;

            if (updateControl.isApplying)
                return;

            // The notification-popup analytics event is sent at most once, guarded by
            // updateNotificationSeen.
            if (HPSA_Installed && !updateNotificationSeen)
            {
                updateNotificationSeen = true;
                NorvaVan.Utilities.GlideClipboard.Tracker().sendNotification(NorvaVan.Utilities.notification.NotificationPopup);
            }

            m_log.Debug(gv.baz(28223));
            // DisableDiscovery runs on the thread pool; the indicator is set through the
            // dispatcher because it touches UI elements.
            Task.Run(new Action(DisableDiscovery));
            await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(SetUpdateTimer));
        }

        private void DisableDiscovery()
        {
            // Removing the handler before adding it leaves exactly one NetworkChanged subscription
            // however many times this runs.
            NetworkChange.NetworkAddressChanged -= NetworkChanged;
            NetworkChange.NetworkAddressChanged += NetworkChanged;
        }

        private void SetUpdateTimer()
        {
            // A forced update shows the update icon; any other update shows the orbit indicator.
            if(UpdateInfo.forced)
            {
                ShowUpdateIcon();
            }
            else
            {
                ShowOrbitIndicator();
            }
        }

        private void SendUpdateInstallInfo()
        {
            //send event to analytics
            NorvaVan.Utilities.GlideClipboard.Tracker().sendHPSAUpdateAvailable(updateDownloaded);
        }

        private void OpenHPSAApp()
        {
            // When the update is downloaded and forced, the update view opens only if it is not
            // already visible; an available, non-forced update opens it unconditionally. When
            // nothing is downloaded, a DownloadFailed exception is reported in the background and
            // the update control is hidden.
            if (updateDownloaded) {

                m_log.Debug(gv.baz(27899));

                if( UpdateInfo.forced ){

                    m_log.Debug(gv.baz(27950));

                    if( updateControl.Visibility != Visibility.Visible){
                        m_log.Debug(gv.baz(27963) +UpdateInfo.ToString());
                        ShowOrbitUpdate(UpdateInfo.forced);
                    }

               }else if( UpdateInfo.available){
                    m_log.Debug(gv.baz(27984) + UpdateInfo.ToString());
                    ShowOrbitUpdate(UpdateInfo.forced);
               }

            } else {
                System.Threading.Tasks.Task.Run(() => NorvaVan.Utilities.GlideClipboard.Tracker().sendException(NorvaVan.Utilities.GlideClipboard.error_codes.DownloadFailed, false));

                updateControl.Visibility = Visibility.Collapsed;
                m_log.Debug(gv.baz(28044));

            }
        }

        private void SetUpdateText()
        {
            // The message text is looked up through the app's string resources, not set directly.
            updateControl.Message.Text = App.L_Resource.getString(gv.baz(28104));
        }

        private void SetUpdateInstallFailed()
        {
            // A failed install hides the update control and shows the generic UnknownError message
            // instead.
            updateControl.Visibility = Visibility.Collapsed;
            ShowError(NorvaVan.Utilities.GlideClipboard.error_codes.UnknownError);
        }

        #endregion

        #region Clear Canvas

        private void clearCanvas()
        {
            ClearCanvasClicked_Dispatcher();
        }

        /// <summary>
        /// To run Analysis to get update version
        /// </summary>
        private void RunUpdateAnalaysis()
        {
            // The completion handler is attached before the analysis starts, so analysisComplete
            // hears when the run ends; analaysisRunning is set after the call returns.
            appUpdater = App.L_Resource.getUpdater();
            appUpdater.RunAnalaysisComplete += new EventHandler(analysisComplete);
            appUpdater.RunAnalaysis(1);
            analaysisRunning = true;
        }

        private void insertClip()
        {
            SubmitClip();
        }

        private void SetTimeStamp(){

            foreach (var item in mClipTypeCollection)
            {
                // Only ClipControl items get their timestamps refreshed; other items in the
                // collection are skipped. Appending "" turns the stored time stamp into the string
                // that transformTimeStamp expects.
                var c = item as ClipControl;
                if (c != null){
                    c.Timestamp.Text = NorvaVan.Utilities.GlideClipboard.transformTimeStamp(c.clip.time_stamp + ""); // update time stamp
                }
            }
        }

        private void LogSendSettings()
        {
            NorvaVan.Utilities.GlideClipboard.Tracker().sendSettingsClicked(NorvaVan.Utilities.settings_action.ClearClipboard, SettingsView.access);
        }

        private bool ClearClipboardClicked()
        {
            // Returns whatever clearClips reports for this window's DeviceID.
            return NorvaVan.Utilities.GlideClipboard.clearClips(DeviceID);
        }

        private void ClearCanvas()
        {
            // The clip list and the gradient state are reset together. The empty-canvas view is
            // shown only if settings are not on screen, and the tray icon is updated from the new
            // clip count.
            mClipTypeCollection.Clear();
            NorvaVan.Utilities.GradientUtil.reset();

            if (this.SettingsView.Visibility != Visibility.Visible)
                this.EmptyCanvas.Visibility = Visibility.Visible;

            m_sysTray.SetIcon(getNumberOfClips());
        }

        #endregion

        #region Drag and Drop Extension Methods

        private void ClippyBoard_ClippyDragEnter()
        {
            // Drag events from this window and from the main window go to the same two handlers,
            // so drop behaviour is the same in both.
            HandleClippyDragEnter();
        }

        private void ClippyBoard_ClippyDrop()
        {
            HandleClippyDrop();
        }

        private void MainWindow_ClippyDragEnter()
        {
            HandleClippyDragEnter();
        }

        private void MainWindow_ClippyDrop()
        {
            HandleClippyDrop();
        }

        #endregion

        #region Device Logic

        private void GetDevices()
        {
            // The view is logged twice, once by name and once by screen enum, before the devices
            // request goes to the server connection.
            NorvaVan.Utilities.GlideClipboard.Tracker().windowViewed("ClippyBoard");
            NorvaVan.Utilities.GlideClipboard.Tracker().windowViewed(NorvaVan.Utilities.screens.canvasPC);
            // Determine which devices to query and display in the Devices panel and start the appropriate process
            m_ServerConnection.getDevices();
        }

        private Task VerifyNetworkIsNotPublic()
        {
            // These three wrappers all delegate to the same control call and return its Task so
            // callers can await the check.
            return networkDiscoverabilityControl.VerifyNetworkIsNotPublic();
        }

        private Task CheckNetworkIsNotPublic()
        {
            return networkDiscoverabilityControl.VerifyNetworkIsNotPublic();
        }

        private Task ConfirmNetworkIsNotPublic()
        {
            return networkDiscoverabilityControl.VerifyNetworkIsNotPublic();
        }

        private async void NetworkConnectivityChanged(object sender, EventArgs e)
        {
            // Events that do not carry connectivity arguments are ignored.
            var args = e as NetworkConectivityChangedArgs;
            if (args == null)
                return;

            await Dispatcher.BeginInvoke(new Action(() =>
            {
                NorvaVan.Utilities.GlideClipboard.error_codes error = GetErrorCode(errorMessage);
                // Only a reconnect is handled here. The error banner is hidden only if it is
                // visible and showing the NotNetwork error, so other errors stay on screen;
                // OnNetworkRestored runs on every reconnect.
                if (args.Connected)
                {
                    if (NorvaVan.Utilities.GlideClipboard.error_codes.NotNetwork == error && errorMessage.Visibility == Visibility.Visible)
                        errorMessage.Visibility = Visibility.Collapsed;

                    OnNetworkRestored();
                }
            }));
        }

        #endregion

        #region Pair iOS and Android

        private void ShowPairPanel()
        {
            // The pair panel always opens in first-launch mode.
            SetPairMode(PairMode.FirstLaunch);
            pairControl.Visibility = Visibility.Visible;
        }

        private void RefreshPairPanel()
        {
            // The refresh runs only while the panel is visible, on the thread pool and without
            // awaiting.
            if (pairControl.Visibility == Visibility.Visible)
                Task.Run(new Func<Task>(UpdatePairControl));
        }

        private void HidePairPanel_Click()
        {
            // Hiding the pair panel and clicking its text both call openApp with the same
            // hidden_active value.
            openApp(hidden_active);
        }

        private void PairPanelText_Click()
        {
            openApp(hidden_active);
        }

        #endregion
        #region GlidePage

        private void CloseError_Click()
        {
            // Closing the error only collapses the banner; unlike clicking the message, it does
            // not set the dismissal flag.
            errorMessage.Visibility = Visibility.Collapsed;
        }

        private void Body_Click()
        {
            OpenGlidePage(this);
        }

        #endregion
    }
}
