using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// The legal line's place under the welcome screen (OOBE.xaml).
    /// </summary>
    public partial class LegalControl : UserControl
    {
        public LegalControl()
        {
            InitializeComponent();
        }
    }
}
