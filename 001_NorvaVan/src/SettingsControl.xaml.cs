/*
 * A WPF settings panel that shows the version line and routes each link click to an action. Clicks
 * on privacy, EULA and help are reported to the tracker along with `access`. Those links then open
 * a legal-info window or the help page in the default browser. Feedback builds a mailto URL and
 * hands it to the system's mail handler. Acknowledgements opens its own legal-info window.
 * Failures to launch feedback, privacy or help are logged rather than rethrown.
 */
using log4net;
using NorvaVan.Utilities;
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Diagnostics;
using System.Text;
using Microsoft.Win32;
using System.Windows.Media.Animation;
using CustomWindowLib;

namespace NorvaVan
{
    /// <summary>
    /// SettingsControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        private bool m_testMode = false;
        private log4net.ILog m_log = LogManager.GetLogger(typeof(SettingsControl));
        /// <summary>
        /// Used as the recipient part of the feedback mailto URL.
        /// </summary>
        private static string FeedBackEmail = "Feedback Support <feedback@support.example>";
		
		/// <summary>
		/// Set by the hosting code and sent with every tracker call, so the tracker can tell how
		/// the settings panel was reached.
		/// </summary>
		public settings_access access { get; set; }
		private PairControl pairControl { get; set; }
		
        public bool testMode
        {
            get { return m_testMode; }
            set { m_testMode = value; }
        }

		public SettingsControl()
        {
            InitializeComponent();
            this.Version.Text = string.Format(App.L_Resource.getString("VERSION"), AssemblyInfoUtil.Version);
            // The handler assumes the control sits inside a ClippyBoard window. It collapses that
            // window's Minimize button while settings are visible and shows the button again once
            // settings are hidden.
            this.IsVisibleChanged += delegate (object sender, DependencyPropertyChangedEventArgs args){
                (Window.GetWindow(this) as ClippyBoard).headerControl.Minimize.Visibility = (this.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible; 
			};
        }

        /// <summary>
        /// In test mode the version line also shows the configuration the program runs with: the
        /// user and device IDs and the updater's URL. Callers may be off the UI thread.
        /// </summary>
        public void showConfiguration()
        {
            // Outside test mode the version text stays as the constructor set it.
            if (!testMode)
            {
                return;
            }
            var settings = App.GetSettings();
            string configuration = string.Format(App.L_Resource.getString("CONFIGURATION"), settings.UserID, settings.DeviceID, settings.UpdaterUrl);
            m_log.Debug("Configuration : " + configuration);
            // Settings are read on the caller's thread, but the text is updated through the
            // dispatcher because the caller may not be on the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Version.Text = string.Format(App.L_Resource.getString("VERSION"), AssemblyInfoUtil.Version) + Environment.NewLine + configuration;
            }));
        }

        int versionClickCount = 0;

        private void createSendFeedBackMail()
        {
            try
            {
                // Starting a mailto URL lets the shell open the default mail client. If no handler
                // is registered, the exception is only logged.
                Process.Start(getFeedbackMailTo());
            }
            catch (Exception ex)
            {
                m_log.Error("MAIL to client failed : " + ex.Message);
            }
        }

        private string getFeedbackMailTo()
        {
            // The URL takes the form mailto:recipient?Subject=...&Body=.... Each %0a is a
            // URL-encoded line feed, so every %0a%0a pair leaves a blank line in the body. The
            // resource strings are appended without encoding.
            StringBuilder mbuild = new StringBuilder();
            mbuild.Append("mailto:");
            mbuild.Append(FeedBackEmail);
            mbuild.Append("?Subject="); ;
            string mailSubj = string.Format(App.L_Resource.getString("FEEDBACK_SUBJECT"),App.L_Resource.getString("NAME_FOR_GLIDE"));
            mbuild.Append(mailSubj);
            mbuild.Append("&Body=");
            mbuild.Append(App.L_Resource.getString("FEEDBACK_INSTRUCTION"));
            mbuild.Append("%0a%0a");
            mbuild.Append(App.L_Resource.getString("USER_COMMENT"));
            mbuild.Append("%0a%0a");
            mbuild.Append(App.L_Resource.getString("AUTO_ADD_DEVICE_DETAILS"));
            mbuild.Append("%0a%0a");
            // The repeated pair puts four line feeds between the auto-added details text and the
            // device info text.
            mbuild.Append("%0a%0a");
            mbuild.Append(App.L_Resource.getString("FEEDBACK_DEVICE_INFO"));
            mbuild.Append("%0a%0a");

            var mailTo = mbuild.ToString();

            m_log.Debug("EMAIL URL : " + mailTo);
            return mailTo;
        }

		private void SendFeedBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
				createSendFeedBackMail();
		}
		
		private void Privacy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// The click is tracked before the window opens, so it is recorded even if showing the
			// window fails.
			GlideClipboard.Tracker().sendSettingsClicked(settings_action.Privacy,access);
			try
            {
				LegalInfoWindow.getWindowInstance(LegalInfoWindow.LegalInfoType.LEGALINFO).Show();
				
			}catch(Exception ex){
				m_log.Debug("Failed to show privacy page! : " + ex.Message);
			}
		}
		
		private void EULA_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GlideClipboard.Tracker().sendSettingsClicked(settings_action.EULA,access);
			LegalInfoWindow.getWindowInstance(LegalInfoWindow.LegalInfoType.EULA).Show();
		}
		
		private void HelpControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			GlideClipboard.Tracker().sendSettingsClicked(settings_action.Help,access);
			try
            {
				System.Diagnostics.Process.Start("https://"+RedirectorHelper.getRedirectUrl(RedirectorHelper.glide_endpoints.help));
			}catch(Exception ex){
				m_log.Debug("Failed to Open Help Page! : " + ex.Message);
			}
		}

        private void Version_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Acknowledgement_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LegalInfoWindow.getWindowInstance(LegalInfoWindow.LegalInfoType.ACKNOWLEDGEMENT).Show();
        }
    }
}
