using System.Windows;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// Where the taskbar is, for placing the board against it.
    /// </summary>
    public static class TaskbarInfo
    {
        /// <summary>
        /// Puts the board back against the taskbar. Only a board on screen is moved; a hidden or
        /// minimized one is placed when it is next opened.
        /// </summary>
        public static void PositionWindow()
        {
            Window board = Application.Current.MainWindow;
            if (board.IsVisible && board.WindowState != WindowState.Minimized)
            {
                WindowsNativeMethod.ShowMainWindow();
            }
        }

        /// <summary>
        /// False while the taskbar hides itself (auto-hide), which is the state IsAlwaysOnTop
        /// reports.
        /// </summary>
        public static bool IsShown()
        {
            return !WindowsNativeMethod.IsAlwaysOnTop();
        }

        public static double GetThickness()
        {
            return WindowsNativeMethod.GetTaskBarHeight();
        }

        /// <summary>
        /// Above a bottom taskbar the board's lower edge is fixed, so it grows upwards; against a
        /// top or side taskbar it hangs from the top and grows downwards.
        /// </summary>
        public static bool ShouldResizeFromTop()
        {
            return WindowsNativeMethod.IsTaskBarAtBottom();
        }
    }
}
