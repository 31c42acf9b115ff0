using log4net;
using NorvaVan.Utilities;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for GetHPSADialog.xaml: updates come through the support assistant, and
    /// this PC lacks it. Get opens its download page; Dismiss closes the dialog.
    /// </summary>
    public partial class GetHPSADialog : Window
    {
        private static readonly ILog m_log = LogManager.GetLogger(typeof(GetHPSADialog));

        public bool UpdateAvailable { get; set; }

        public bool UpdateForced { get; set; }

        public GetHPSADialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner sets UpdateAvailable and UpdateForced before ShowDialog, so the message is
        /// picked once the dialog is loaded.
        /// </summary>
        private void GetHPSADialog_Loaded(object sender, RoutedEventArgs e)
        {
            string key = UpdateForced ? "GET_HPSA_UPDATE_FORCED" : UpdateAvailable ? "GET_HPSA_UPDATE" : "GET_HPSA";
            Message.Text = App.L_Resource.getString(key);
        }

        private void Get_Click(object sender, RoutedEventArgs e)
        {
            bool forced = UpdateForced;
            Task.Run(() => GlideClipboard.Tracker().SendGetHPSA_Clicked(forced));
            try
            {
                Process.Start(UpdateUtil.HPSADownloadURL);
            }
            catch (Exception ex)
            {
                m_log.Error("Unable to open the support assistant's download page: " + ex.Message);
            }
            Close();
        }

        private void Dismiss_Click(object sender, RoutedEventArgs e)
        {
            bool forced = UpdateForced;
            Task.Run(() => GlideClipboard.Tracker().sendHPSA_DismissClicked(forced));
            Close();
        }
    }
}
