using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for MobileAppsControl.xaml: the app-install screen before pairing; the
    /// board handles Skip and Back.
    /// </summary>
    public partial class MobileAppsControl : UserControl
    {
        public MobileAppsControl()
        {
            InitializeComponent();
        }
    }
}
