/*
 * Code-behind for a dismissable message control: clicking close hides it, then reports a
 * ClearMessages action with the NotEnoughSpace code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;
using NorvaVan.Utilities;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for BlueMoonControl.xaml
    /// </summary>
    public partial class BlueMoonControl : System.Windows.Controls.UserControl
    {
        public BlueMoonControl()
        {
            InitializeComponent();
        }

        private void close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            // Runs on a background task so the click handler returns without waiting for the
            // report.
            Task.Run(() => GlideClipboard.Tracker().sendUserActionException(user_exception_actions.ClearMessages, GlideClipboard.error_codes.NotEnoughSpace));
        }
    }
}
