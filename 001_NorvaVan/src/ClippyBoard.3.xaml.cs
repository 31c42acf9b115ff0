/*
 * Handles four window actions. An update click checks for updates, swaps the notification bar for
 * progress widgets, runs the update, and on failure shows the failed bar and sets PendingUpdate. A
 * pair-device click either shows a limit dialog or opens the pairing panel and starts pairMode on
 * the thread pool. Expiry hides the clip grid and opens a registration window. A received clip is
 * parsed from JSON, may raise a toast, and is inserted into the board one clip at a time under
 * mClipLock.
 */
using NorvaVan.Utilities;
using CustomWindowLib;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NorvaVanUtilities;
using Newtonsoft.Json;

namespace NorvaVan
{
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        /// <summary>
        /// Both tracker events are sent before the update check, so a click is recorded even when
        /// no update is found. Any exception, including one from hasUpdates or Update, is caught
        /// and only its message is logged.
        /// </summary>
        private async void UpdateClicked(object sender, MouseButtonEventArgs e)
        {
            try
            {
                GlideClipboard.Tracker().sendNotification(notification.NotificationClicked);
                GlideClipboard.Tracker().sendUpdateClicked(UpdateInfo.forced);
                if (appUpdater.hasUpdates(titles))
                {
                    m_log.Debug(gv.baz(28300));
                    // Awaiting the dispatcher operation makes the progress widgets visible before
                    // Update starts downloading.
                    await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        updateNotificationBar.Visibility = System.Windows.Visibility.Collapsed;
                        progressbarUpdate.Visibility = System.Windows.Visibility.Visible;
                        progressBarNotificationBar.Visibility = System.Windows.Visibility.Visible;
                        progressbarPercentageText.Visibility = System.Windows.Visibility.Visible;
                        progressbarsummarytext.Visibility = System.Windows.Visibility.Visible;
                    }));
                    GlideClipboard.Tracker().windowViewed(screens.DownloadingUpdate);
                    // A false result from Update counts as failure. The failure branch shows the
                    // failed bar, hides the success bar and sets PendingUpdate inside the same
                    // dispatcher action. Success is only logged.
                    if (!appUpdater.Update(titles))
                    {
                        await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                        {
                            failedNotificationBar.Visibility = Visibility.Visible;
                            successNotificationBar.Visibility = System.Windows.Visibility.Collapsed;
                            progressBarNotificationBar.Visibility = System.Windows.Visibility.Visible;
                            progressbarPercentageText.Visibility = System.Windows.Visibility.Visible;
                            postupdateSummarytext.Visibility = System.Windows.Visibility.Visible;
                            PendingUpdate = true;
                        }));
                    }
                    else
                    {
                        m_log.Debug(gv.baz(28308));
                    }

                }
            }
            catch (Exception ex)
            {
                m_log.Debug(gv.baz(28342) + ex.Message);
            }
        }

        /// <summary>
        /// Uses a greater-than-or-equal test, so the dialog appears as soon as the paired device
        /// count reaches the limit. With a limit of N, the Nth device already blocks pairing
        /// another.
        /// </summary>
        private async void PairDeviceButtonClick()
        {
            GlideClipboard.Tracker().sendSettingsClicked(settings_action.PairDevice, SettingsView.access);
            if (Constants.MAX_DEVICE_LIMIT <= UserSettings.Devices.Count)
            {
                // A modal single-button dialog. ShowDialog blocks this handler until the user
                // closes it, and its title and message come from localized resources.
                new DisconnectDialog
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    TwoButtons =
                    {
                        Visibility = Visibility.Collapsed
                    },
                    TitleText =
                    {
                        Text = App.L_Resource.getString(gv.baz(28352))
                    },
                    MsgBox =
                    {
                        Text = App.L_Resource.getString(gv.baz(28398))
                    },
                    OneButton =
                    {
                        Visibility = Visibility.Visible
                    }
                }.ShowDialog();
            }
            else
            {
                // The pairing panel is opened and awaited before pairMode starts. pairMode is not
                // awaited, so the handler returns while pairing continues in the background.
                ShowAppsControl();
                await OpenPairDevicePanel("");
                Task.Run(() => pairMode());
            }
        }

        /// <summary>
        /// Every change runs in one dispatcher action, so the grid, tray, error message and
        /// registration window update together. The registration control opens non-modally with
        /// Show, owned by this window, with its busy indicators collapsed and its hide button
        /// visible.
        /// </summary>
        private async Task showExpiredUI()
        {
            await Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                this.ClippingGrid.Visibility = Visibility.Hidden;
                this.ClippingGridWrapper.Show(true);
                this.ShowProgressBar(null, status_appsettings.REFRESHING);
                SlidePanelTray.IsOpen = false;
                SlidePanelTray.Visibility = Visibility.Hidden;
                errorMessage.Visibility = Visibility.Visible;
                AppRegistrationControl _control = new AppRegistrationControl(true);
                _control.Owner = this;
                _control.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                _control.hide_dialog_button.Visibility = System.Windows.Visibility.Visible;
                _control.busy_indicator_wait_resume.Visibility = System.Windows.Visibility.Collapsed;
                _control.busy_indicator.Visibility = System.Windows.Visibility.Collapsed;
                _control.Show();
            }));
        }

        /// <summary>
        /// Window and stored state are logged before anything else, so each received clip leaves a
        /// record of how the board looked at arrival.
        /// </summary>
        private async void OnClipReceived(string json)
        {
            m_log.Debug(gv.baz(28487) + this.WindowState.ToString());
            m_log.Debug(gv.baz(28497) + this.UserSettings.WindowState);
            m_log.Debug(gv.baz(28517) + this.IsVisible.ToString());
            m_log.Debug(gv.baz(28529) + this.IsActive.ToString());
            m_log.Debug(gv.baz(28556) + this.IsEnabled.ToString());
            m_log.Debug(gv.baz(28568) + json);

            // hide the error message unless it reports a missing network that is still missing
            if (GlideClipboard.error_codes.NotNetwork != GetErrorCode(this.errorMessage) ||
                (GlideClipboard.error_codes.NotNetwork == GetErrorCode(this.errorMessage) && NetworkInterface.GetIsNetworkAvailable()))
            {
                this.errorMessage.Visibility = Visibility.Collapsed;
            }

            // The clip's type, fileLocation, device_name and index all drive the steps that
            // follow.
            Clip clip = JsonConvert.DeserializeObject<Clip>(json);
            m_log.Debug(gv.baz(28599));

            // show a toast when the board is not on screen
            if (this.WindowState == WindowState.Minimized || !this.IsVisible)
            {
                string toastText = GetClipToastText(clip);
                // A clip whose type differs from the compared value gets a text toast. A matching
                // clip gets an image-and-text toast only when fileLocation is non-empty, and no
                // toast otherwise. Clicks on either toast go to OnToastClicked.
                if (clip.type != gv.baz(31620))
                {
                    ToastManager.GetToastManagerInstance().ShowTextToast(toastText, App.L_Resource.getString(gv.baz(32657)), new EventHandler(OnToastClicked));
                }
                else if (!string.IsNullOrEmpty(clip.fileLocation))
                {
                    ToastManager.GetToastManagerInstance().ShowImageAndTextToast(GetClipToastText(clip), App.L_Resource.getString(gv.baz(32657)), clip.fileLocation, new EventHandler(OnToastClicked));
                }
            }

            // Compares the enum name Maximized as a string against the stored setting. Any other
            // stored value shows the sender's device name.
            if (!WindowMode.Maximized.ToString().Equals(this.UserSettings.WindowState))
            {
                ShowClipReceivedFrom(clip.device_name);
            }

            // mClipLock lets only one clip insert at a time. Awaiting the dispatcher call keeps
            // the lock held until InsertClipControl has run, so two clips arriving together land
            // in order.
            await Task.Run(async () =>
            {
                bool lockTaken = false;
                try
                {
                    await mClipLock.WaitAsync();
                    lockTaken = true;
                    await Dispatcher.BeginInvoke(new Action(() =>
                    {
                        int index = (int)clip.index;
                        m_log.Debug(gv.baz(28452));
                        InsertClipControl(clip, index, true);
                    }));
                }
                finally
                {
                    // lockTaken is set only after WaitAsync completes, so the semaphore is
                    // released only when it was actually acquired.
                    if (lockTaken)
                        mClipLock.Release();
                }
            });
        }
    }
}
