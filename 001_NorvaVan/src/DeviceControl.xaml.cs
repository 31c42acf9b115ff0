using NorvaVan.Utilities;
using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for DeviceControl.xaml: a paired device on the board.
    /// </summary>
    public partial class DeviceControl : UserControl
    {
        public Device device { get; set; }

        public DeviceControl()
        {
            InitializeComponent();
        }
    }
}
