using System;
using System.Threading.Tasks;
using System.Windows;
using CustomWindowLib;

namespace NorvaVan
{
    /// <summary>
    /// The update banner and dialogs: the updater's analysis, what shows an available update, and
    /// applying it.
    /// </summary>
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        /// <summary>
        /// Set when applying the updates failed, so they are still outstanding.
        /// </summary>
        private bool PendingUpdate { get; set; }

        /// <summary>
        /// Whether the updater has analysed and holds updates for this program's titles.
        /// </summary>
        private bool updatesAvailable()
        {
            return appUpdater.hasAnalysisRun() && appUpdater.hasUpdates(titles);
        }

        /// <summary>
        /// The banner's Update applies the updates, and the update bars get their text. The
        /// updater's analysis starts here, and analysisComplete takes its result.
        /// </summary>
        private void initializeUpdateControl()
        {
            updateControl.Update.Click += UpdateControl_Update_Click;
            updateNotificationText.Text = App.L_Resource.getString("UPDATE_NOTIFICATION");
            progressbarPercentageText.Text = App.L_Resource.getString("UPDATE_INSTALLING");
            progressbarsummarytext.Text = App.L_Resource.getString("UPDATE_INSTALLING_SUMMARY");
            postupdateSummarytext.Text = App.L_Resource.getString("UPDATE_FAILED_SUMMARY");
            successNotificationText.Text = App.L_Resource.getString("UPDATE_SUCCEEDED");
            failedNotificationText.Text = App.L_Resource.getString("UPDATE_FAILED");

            appUpdater.RunAnalaysis(1);
            analaysisRunning = true;
        }

        /// <summary>
        /// BtnUpdate_Click, added before this handler, has already put the banner in its applying
        /// state; UpdateClicked applies the updates through the updater.
        /// </summary>
        private void UpdateControl_Update_Click(object sender, RoutedEventArgs e)
        {
            UpdateClicked(sender, null);
        }

        /// <summary>
        /// A check's result reaches the board: CheckUpdateStatus decides what the user is shown.
        /// </summary>
        private void updateUIForUpdateNotification(bool notify)
        {
            if (notify)
            {
                CheckUpdateStatus();
            }
        }

        private void ShowOrbitUpdate(bool forced)
        {
            if (forced)
            {
                ShowUpdateIcon();
            }
            else
            {
                ShowOrbitIndicator();
            }
        }

        /// <summary>
        /// A required update: the banner, and the update dialog over the board.
        /// </summary>
        private void ShowUpdateIcon()
        {
            setUpdatesAvailableText();
            showUpdateSplash();
        }

        /// <summary>
        /// An optional update: the banner.
        /// </summary>
        private void ShowOrbitIndicator()
        {
            setUpdatesAvailableText();
        }

        /// <summary>
        /// Without the support assistant an update can't be applied, so the user is offered it.
        /// </summary>
        private void StartGetHPSA()
        {
            ShowGetHPSADialogAsync();
        }

        /// <summary>
        /// Opens the board after the delay if the support assistant's service runs by then. Called
        /// on the UI thread, where it also resumes.
        /// </summary>
        private async void openApplicationIfServiceRunning(double delay)
        {
            await Task.Delay(TimeSpan.FromMilliseconds(delay));
            if (App.L_Resource.isHPSA_ServiceRunning())
            {
                openApp(true);
            }
        }
    }
}
