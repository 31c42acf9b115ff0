using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CustomWindowLib
{
    /// <summary>
    /// A window without the system caption (its own header carries minimize and close) whose
    /// height the user may drag from one edge only. Resize says whether the user may resize at
    /// all, TopResize and BottomResize which edge; every other edge and corner is plain border.
    /// </summary>
    public class CustomWindow : Window
    {
        private const int WM_NCHITTEST = 0x0084;
        private const int HTLEFT = 10;
        private const int HTTOP = 12;
        private const int HTBOTTOM = 15;
        private const int HTBOTTOMRIGHT = 17;
        private const int HTBORDER = 18;

        [DllImport("user32.dll")]
        private static extern IntPtr DefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public bool Resize { get; set; }

        public bool TopResize { get; set; }

        public bool BottomResize { get; set; }

        public CustomWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResize;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource).AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// The system's own hit test names the edge under the pointer (HTLEFT to HTBOTTOMRIGHT);
        /// an edge the flags don't allow is answered as plain border, so it neither shows the
        /// sizing cursor nor starts a resize.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_NCHITTEST)
            {
                int hit = DefWindowProc(hwnd, msg, wParam, lParam).ToInt32();
                if (hit >= HTLEFT && hit <= HTBOTTOMRIGHT &&
                    !(Resize && ((hit == HTTOP && TopResize) || (hit == HTBOTTOM && BottomResize))))
                {
                    handled = true;
                    return new IntPtr(HTBORDER);
                }
            }
            return IntPtr.Zero;
        }
    }
}
