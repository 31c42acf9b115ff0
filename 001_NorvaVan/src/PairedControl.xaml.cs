using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for PairedControl.xaml: a paired device in the settings list; the board
    /// handles its Disconnect.
    /// </summary>
    public partial class PairedControl : UserControl
    {
        public PairedControl()
        {
            InitializeComponent();
        }
    }
}
