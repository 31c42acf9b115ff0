using System.Windows;

namespace NorvaVan
{
    /// <summary>
    /// The registration dialog. It tells whether this copy's registration has expired; its hide
    /// button, when shown, hides it.
    /// </summary>
    public partial class AppRegistrationControl : Window
    {
        public AppRegistrationControl(bool expired)
        {
            InitializeComponent();
            Message.Text = App.L_Resource.getString(expired ? "REGISTRATION_EXPIRED" : "REGISTRATION_REQUIRED");
        }

        private void hide_dialog_button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
