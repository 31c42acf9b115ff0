/*
 * Gives an inner text box menu commands for clipboard and selection, each click handler forwarding
 * to GlideText.
 */
namespace NorvaVan
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for GlideTextBox.xaml.
    /// </summary>
    public partial class GlideTextBox : UserControl
    {
        #region Constructors

        public GlideTextBox()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event Handling Methods

        private void OnCopyClick(object sender, RoutedEventArgs e)
        {
            this.GlideText.Copy();
        }

        private void OnCutClick(object sender, RoutedEventArgs e)
        {
            this.GlideText.Cut();
        }

        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            this.GlideText.SelectAll();
        }

        private void OnSelectLineClick(object sender, RoutedEventArgs e)
        {
            var lineIndex = this.GlideText.GetLineIndexFromCharacterIndex(this.GlideText.CaretIndex);
            var start = this.GlideText.GetCharacterIndexFromLineIndex(lineIndex);
            var length = this.GlideText.GetLineLength(lineIndex);

            this.GlideText.Select(start, length);
        }

        #endregion
    }
}
