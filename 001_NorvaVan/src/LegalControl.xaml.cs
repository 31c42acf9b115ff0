using System.Windows;
using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// The legal line under the welcome screen: its links open the EULA and the privacy page.
    /// </summary>
    public partial class LegalControl : UserControl
    {
        public LegalControl()
        {
            InitializeComponent();
        }

        private void EulaLink_Click(object sender, RoutedEventArgs e)
        {
            LegalInfoWindow.getWindowInstance(LegalInfoWindow.LegalInfoType.EULA).Show();
        }

        private void PrivacyLink_Click(object sender, RoutedEventArgs e)
        {
            LegalInfoWindow.getWindowInstance(LegalInfoWindow.LegalInfoType.LEGALINFO).Show();
        }
    }
}
