using System.Windows;
using System.Windows.Controls;

namespace NorvaVan
{
    /// <summary>
    /// A busy indicator. Show(true) runs it and Show(false) stops and hides it; whether the control
    /// itself is shown stays with the element that holds it.
    /// </summary>
    public partial class SpinnerControl : UserControl
    {
        public SpinnerControl()
        {
            InitializeComponent();
        }

        public void Show(bool show)
        {
            Spinner.IsIndeterminate = show;
            Spinner.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
