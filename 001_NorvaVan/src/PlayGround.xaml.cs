/*
 * A window whose two click handlers switch the spin element on and off by calling its Show method
 * with true or false.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for PlayGround.xaml
    /// </summary>
    public partial class PlayGround : Window
    {
        public PlayGround()
        {
            // This must run first, because it loads the markup and assigns the spin field that
            // both handlers use.
            InitializeComponent();
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            spin.Show(true);
        }

        private void Stop_Click(object sender, RoutedEventArgs e)
        {
            spin.Show(false);
        }
    }
}
