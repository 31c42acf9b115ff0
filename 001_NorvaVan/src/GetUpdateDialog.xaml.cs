using System.Windows;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for GetUpdateDialog.xaml: tells the user that an update is waiting, and
    /// whether it is required. The update itself is applied from the board's update banner.
    /// </summary>
    public partial class GetUpdateDialog : Window
    {
        public bool UpdateForced { get; set; }

        public GetUpdateDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner sets UpdateForced before ShowDialog, so the message is picked once the dialog
        /// is loaded.
        /// </summary>
        private void GetUpdateDialog_Loaded(object sender, RoutedEventArgs e)
        {
            Message.Text = App.L_Resource.getString(UpdateForced ? "UPDATE_REQUIRED" : "UPDATE_AVAILABLE");
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
