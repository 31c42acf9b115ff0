using System;
using System.Windows.Controls;
using System.Windows.Input;
using NorvaVan.Utilities;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for ClipControl.xaml: one clip's tile on the board.
    /// </summary>
    public partial class ClipControl : UserControl
    {
        /// <summary>
        /// Raised when the tile's delete button is clicked; the board takes the tile off and
        /// deletes the clip on the server.
        /// </summary>
        public event EventHandler DeleteClicked;

        /// <summary>
        /// A plain property rather than a dependency property, so threads other than the UI
        /// thread may read it.
        /// </summary>
        public Clip clip { get; private set; }

        public ClipControl(Clip clip)
        {
            InitializeComponent();
            this.clip = clip;
            ClipText.Text = GetClipText(clip);
            Timestamp.Text = GlideClipboard.transformTimeStamp(clip.time_stamp + "");
        }

        /// <summary>
        /// What a clip shows: a file clip its file name, any other clip its text.
        /// </summary>
        public static string GetClipText(Clip clip)
        {
            if (clip.type == Constants.CLIP_TYPE_DRAG)
            {
                return clip.FileName;
            }
            string text;
            if (clip.attributes != null && clip.attributes.TryGetValue(nameof(TextAttributes.data), out text))
            {
                return text;
            }
            return null;
        }

        private void Delete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled, so the click does not go on to the list item under the button.
            e.Handled = true;
            DeleteClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
