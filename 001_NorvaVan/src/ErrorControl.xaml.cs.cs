/*
 * Code-behind for a dismissable error control: its close handler hides it and reports clearing
 * whichever error code is stored in code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorvaVan.Utilities;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for ErrorControl.xaml
    /// </summary>
    public partial class ErrorControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set by the caller before closing, otherwise the enum's default value is reported.
        /// </summary>
        public GlideClipboard.error_codes code { get; set; }
        public ErrorControl()
        {
            InitializeComponent();
        }        

        private void close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            // Called on the UI thread, so the handler waits for this call.
            GlideClipboard.Tracker().sendClearUserActionException(code);            
        }
    }
}
