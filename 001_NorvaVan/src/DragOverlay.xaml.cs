/*
 * Fades this overlay in or out by running a storyboard looked up from its resources, remembering
 * the requested state so a repeated request does nothing.
 */
namespace NorvaVan
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for DragOverlay.xaml.
    /// </summary>
    public partial class DragOverlay : UserControl
    {
        #region Instance Members

        private bool mShow;

        #endregion

        #region Constructors

        public DragOverlay()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Methods

        public void Show(bool show)
        {
            // Returning early keeps an animation already running from being restarted.
            if (this.mShow == show)
            {
                return;
            }

            this.mShow = show;

            // Only showing sets Visible first, so the fade-in can be seen; hiding leaves it
            // visible while the fade-out runs.
            if (show)
            {
                this.Visibility = Visibility.Visible;
            }

            var storyboardName = show ? "ShowStoryboard" : "HideStoryboard";
            var storyboard = this.FindResource(storyboardName) as Storyboard;
            Storyboard.SetTarget(storyboard, this);
            storyboard.Begin();
        }

        #endregion

        #region Event Handling Methods

        private void OnShowStoryboardCompleted(object sender, System.EventArgs e)
        {
            // Hidden rather than Collapsed keeps the overlay's layout space reserved.
            this.Visibility = Visibility.Hidden;
        }

        #endregion
    }
}
