using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for HeaderControl.xaml: the board's header. Its buttons are handled by
    /// the board (ClippyBoard.setupHeaderControlEvents).
    /// </summary>
    public partial class HeaderControl : UserControl
    {
        public HeaderControl()
        {
            InitializeComponent();
            GlideSettings.Content = App.L_Resource.getString("SETTINGS");
            GlideExit.Content = App.L_Resource.getString("EXIT");
        }
    }
}
