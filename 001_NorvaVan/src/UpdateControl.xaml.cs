using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for UpdateControl.xaml: the board's update banner. The board sets its
    /// text and buttons; Close dismisses it.
    /// </summary>
    public partial class UpdateControl : UserControl
    {
        /// <summary>
        /// Set when the user closes the banner; the board clears it when it shows the banner again.
        /// </summary>
        public bool isDismissed { get; set; }

        /// <summary>
        /// Set by the board while an update is being applied.
        /// </summary>
        public bool isApplying { get; set; }

        /// <summary>
        /// Raised after the user has closed the banner.
        /// </summary>
        public event EventHandler ControlDismissed;

        public UpdateControl()
        {
            InitializeComponent();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isDismissed = true;
            Visibility = Visibility.Collapsed;
            ControlDismissed?.Invoke(this, EventArgs.Empty);
        }
    }
}
