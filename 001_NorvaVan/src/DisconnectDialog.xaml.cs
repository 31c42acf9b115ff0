using System.Windows;
using System.Windows.Input;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for DisconnectDialog.xaml: a title, a message and either one button
    /// (OneButton) or two (TwoButtons: CancelButton and DisconnectButton). The owner sets the texts,
    /// shows one of the button rows and adds its own handlers to the two buttons.
    /// </summary>
    public partial class DisconnectDialog : Window
    {
        public DisconnectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every button closes the dialog; this handler runs before the owner's, which were added
        /// after it.
        /// </summary>
        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
