/*
 * Wraps Win32 calls used to place the WPF main window beside the taskbar. GetTaskbarPosition asks
 * the shell for the taskbar's rectangle and edge in physical pixels. CreatePoint turns that
 * rectangle, together with the WPF work area, into a window origin and clamps it to the nearest
 * monitor's work area. ShowMainWindow applies the result using the DPI factor from GetScale,
 * because pixel values are divided by that factor to compare them with WPF units. The class also
 * checks whether this process owns the foreground window and reads the taskbar's auto-hide state.
 */
using log4net;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NorvaVan.Utilities
{
    internal class WindowsNativeMethod
    {
        /// <summary>
        /// cbSize must be set to the marshalled size before each SHAppBarMessage call, as
        /// IsAlwaysOnTop and GetTaskbarPosition do.
        /// </summary>
        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public ABEdge uEdge;
            public RECT rc;
            public IntPtr lParam;
        }

        /// <summary>
        /// guidItem stays empty, so the icon is identified by hWnd and uID alone.
        /// </summary>
        private struct NOTIFYICONIDENTIFIER
        {
            public uint cbSize;
            public IntPtr hWnd;
            public uint uID;
            public Guid guidItem;
        }

        /// <summary>
        /// rcWork is the monitor area minus taskbars, in physical pixels; CreatePoint clamps
        /// against it.
        /// </summary>
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        /// <summary>
        /// RECT holds edges, not a size: width is right minus left.
        /// </summary>
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        private enum ABMsg
        {
            ABM_NEW = 0x00000000,
            ABM_REMOVE = 0x00000001,
            ABM_QUERYPOS = 0x00000002,
            ABM_SETPOS = 0x00000003,
            ABM_GETSTATE = 0x00000004,
            ABM_GETTASKBARPOS = 0x00000005,
            ABM_ACTIVATE = 0x00000006,
            ABM_GETAUTOHIDEBAR = 0x00000007,
            ABM_SETAUTOHIDEBAR = 0x00000008,
            ABM_WINDOWPOSCHANGED = 0x0000009,
            ABM_SETSTATE = 0x0000000A
        }

        /// <summary>
        /// These implicit values 0 to 3 must keep this order, because uEdge is read straight from
        /// the native struct.
        /// </summary>
        private enum ABEdge
        {
            ABE_LEFT,
            ABE_TOP,
            ABE_RIGHT,
            ABE_BOTTOM
        }

        /// <summary>
        /// ABS_AUTOHIDEANDONTOP is the two flag bits combined (3).
        /// </summary>
        private enum ABState
        {
            ABS_MANUAL = 0x0000,
            ABS_AUTOHIDE = 0x0001,
            ABS_ALWAYSONTOP = 0x0002,
            ABS_AUTOHIDEANDONTOP = 0x0003,
        }

        /// <summary>
        /// Position is in physical pixels, as returned by the shell.
        /// </summary>
        private struct MonitorRect
        {
            public System.Windows.Rect Position;
            public Alignment Alignment;
        }

        /// <summary>
        /// This enum is ordered differently from ABEdge; GetTaskbarPosition maps between the two by
        /// name, not by number.
        /// </summary>
        private enum Alignment { Bottom, Top, Left, Right }

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        /// <summary>
        /// True when the foreground window belongs to this process.
        /// </summary>
        public static bool ApplicationIsActivated()
        {
            IntPtr activatedHandle = GetForegroundWindow();
            // Having no foreground window at all, for example while focus is switching, counts as
            // not activated.
            if (activatedHandle == IntPtr.Zero)
            {
                return false;
            }
            int activeProcessId;
            // The thread id that is returned is ignored; only the process id is compared.
            GetWindowThreadProcessId(activatedHandle, out activeProcessId);
            return activeProcessId == System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        [DllImport("Shell32", SetLastError = true)]
        private static extern int Shell_NotifyIconGetRect([In]ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        [DllImport("Shell32")]
        private static extern IntPtr SHAppBarMessage(ABMsg dwMessage, [In, Out] ref APPBARDATA pData);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromRect([In] ref RECT rect, int flags);

        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        private const int MONITOR_DEFAULTTONULL = 0;
        private const int MONITOR_DEFAULTTOPRIMARY = 1;
        /// <summary>
        /// CreatePoint uses DEFAULTTONEAREST so that even a rectangle lying off every screen
        /// resolves to a monitor.
        /// </summary>
        private const int MONITOR_DEFAULTTONEAREST = 2;

        /// <summary>
        /// Creates a throwaway HwndSource to read TransformToDevice.M11, the device pixels per WPF
        /// unit (1.0 at 96 DPI, 1.5 at 144 DPI). That value is passed through
        /// ScreenUtil.GetPerfectScale, and the source is disposed immediately afterwards.
        /// </summary>
        private static double GetScale()
        {
            using (var wnd = new System.Windows.Interop.HwndSource(new System.Windows.Interop.HwndSourceParameters()))
            {
                System.Windows.Media.Matrix m = wnd.CompositionTarget.TransformToDevice;
                return ScreenUtil.GetPerfectScale(m.M11);
            }
        }

        public static void ShowMainWindow()
        {
            // The position is computed and set before Show, so the window first appears already in
            // place.
            System.Drawing.Point p = CreatePoint(System.Windows.Application.Current.MainWindow.Width, System.Windows.Application.Current.MainWindow.Height, GetScale());

            System.Windows.Application.Current.MainWindow.Left = p.X;
            System.Windows.Application.Current.MainWindow.Top = p.Y;
            System.Windows.Application.Current.MainWindow.Topmost = UserSettings.AlwaysOnTop;
            System.Windows.Application.Current.MainWindow.Show();
            // Setting the state to Normal after Show restores a window that was minimized.
            System.Windows.Application.Current.MainWindow.WindowState = System.Windows.WindowState.Normal;
        }

        private static RECT GetNotifyIconBoundingBox(NotifyIcon trayIcon)
        {
            RECT bounds = new RECT();

            // NotifyIcon exposes neither its id nor its window publicly, so both are read from
            // private fields. If those names differ, fi or fWindow is null and GetValue throws.
            System.Reflection.FieldInfo fi = trayIcon.GetType().GetField("id",
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);
            int iconId = (int)fi.GetValue(trayIcon);
            System.Reflection.FieldInfo fWindow = trayIcon.GetType().GetField("window",
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Instance);
            NativeWindow window = (NativeWindow)fWindow.GetValue(trayIcon);
            IntPtr windowHandle = (IntPtr)window.Handle;

            NOTIFYICONIDENTIFIER ni = new NOTIFYICONIDENTIFIER()
            {
                hWnd = windowHandle,
                uID = (uint)iconId
            };
            // cbSize is set after the initializer because it needs the size of the fully built
            // struct.
            ni.cbSize = (uint)Marshal.SizeOf(ni);
            // The HRESULT is not checked, so on failure bounds keep their zeroed values.
            Shell_NotifyIconGetRect(ref ni, out bounds);

            return bounds;
        }


        public static bool IsOutSideDesktop(System.Windows.Point windowPosition)
        {
            var position = System.Windows.Application.Current.MainWindow.PointToScreen(new System.Windows.Point(0, 0));

            return true;
        }

        public static bool IsAlwaysOnTop()
        {
            APPBARDATA appBar = new APPBARDATA { hWnd = IntPtr.Zero };
            appBar.cbSize = Marshal.SizeOf(appBar);
            // Returns true only when the state is exactly ABS_AUTOHIDE (1); a state of 3,
            // auto-hide plus on-top, returns false.
            if ((int)SHAppBarMessage(ABMsg.ABM_GETSTATE, ref appBar) == (int)ABState.ABS_AUTOHIDE)
            {
                return true;
            }
            return false;
        }

        public static double GetTaskBarHeight()
        {
            // For example, a bottom taskbar with top 1020 and bottom 1080 at a ratio of 1.5
            // returns 60 / 1.5 = 40.
            double ratio = GetScale();
            MonitorRect taskbar = GetTaskbarPosition();

            double top = taskbar.Position.Top;
            double left = taskbar.Position.Left;
            double right = taskbar.Position.Right;
            double bottom = taskbar.Position.Bottom;
            // Alignment.Bottom has value 0, so this branch covers both top and bottom taskbars and
            // returns their thickness; side taskbars return their width. Both are divided by the
            // scale, so they come back in WPF units like the work area they are taken from.
            if (taskbar.Alignment == Alignment.Top || (int)taskbar.Alignment == 0)
            {
                return Math.Abs(top - bottom) / ratio;
            }
            else
            {
                return Math.Abs(left - right) / ratio;
            }
        }

        public static bool IsTaskBarAtBottom()
        {
            return (GetTaskbarPosition().Alignment == Alignment.Bottom);
        }

        /// <summary>
        /// Returns the top-left for a window of the given WPF size next to the taskbar. The local
        /// variable right holds the window's left x. Each branch picks a starting x and y, then
        /// both are clamped to the work area of the nearest monitor. actualRatio converts the
        /// shell's physical pixels into WPF units.
        /// </summary>
        public static System.Drawing.Point CreatePoint(double width, double height, double actualRatio)
        {
            MonitorRect taskbar = GetTaskbarPosition();
            // margin stays 0, so every gap and clamp below is flush.
            double margin = 0;
            double right = 0;
            double top = 0;
            double taskbarTop = taskbar.Position.Top / actualRatio;
            double taskbarLeft = taskbar.Position.Left / actualRatio;
            double taskbarRight = taskbar.Position.Right / actualRatio;
            double taskbarBottom = taskbar.Position.Bottom / actualRatio;
            m_log.Debug("taskbarTop = " + taskbarTop + "taskbarLeft = " +
                taskbarLeft + "taskbarBottom = " + taskbarBottom + "taskbarRight = " + taskbarRight);
            // SystemParameters.WorkArea is the primary monitor's work area in WPF units; only the
            // Bottom and Top branches use it.
            System.Windows.Rect workArea = System.Windows.SystemParameters.WorkArea;
            switch (taskbar.Alignment)
            {
                // The window's right edge meets the work area's right edge, and its bottom meets
                // the work area height. For example, a work area 1040 high and a window 600 high
                // give top 440. A window taller than the work area keeps top at 0.
                case Alignment.Bottom:
                    m_log.Debug("Alignment = Bottom");
                    right = workArea.Right - System.Windows.Application.Current.MainWindow.Width;
                    top = 0;
                    if (workArea.Height > System.Windows.Application.Current.MainWindow.Height)
                    {
                        top = workArea.Height - System.Windows.Application.Current.MainWindow.Height;
                    }
                    break;

                case Alignment.Left:
                    m_log.Debug("Alignment = Left");
                    // The window starts just right of the taskbar; for example, a taskbar right
                    // edge of 62 px at a ratio of 1.0 gives x 62.
                    right = taskbarRight + margin;
                    top = 0;
                    break;

                case Alignment.Right:
                    m_log.Debug("Alignment = Right");
                    // The window ends at the taskbar's left edge; for example, a taskbar left of
                    // 1858 and a width of 400 give 1458.
                    right = Math.Abs(taskbarLeft - width - margin);
                    top = 0;
                    break;

                case Alignment.Top:
                    right = workArea.Right - System.Windows.Application.Current.MainWindow.Width;
                    m_log.Debug("Alignment = Top");
                    // The window starts just below the taskbar's bottom edge.
                    top = Math.Abs(taskbarBottom + margin);
                    break;
            }
            m_log.Debug(string.Format("Before boundry checks: right={0},top={1}", right, top));
            // Rectangle of the proposed window, used to pick the monitor whose work area bounds
            // it.
            RECT monitorRect = new RECT
            {
                left = (int)right,
                top = (int)top,
                right = (int)(right + width),
                bottom = (int)height
            };
            m_log.Debug(string.Format("Width = {0}: Height = {1}", width, height));
            m_log.Debug("AppWidth: " + System.Windows.Application.Current.MainWindow.Width);
            System.IntPtr monitorGivenRect = MonitorFromRect(
            ref monitorRect, MONITOR_DEFAULTTONEAREST);

            MONITORINFO monitorInfo = new MONITORINFO();
            monitorInfo.cbSize = Marshal.SizeOf(monitorInfo);
            GetMonitorInfo(monitorGivenRect, ref monitorInfo);
            // rcWork is in physical pixels; for example, a right edge of 2880 at a ratio of 1.5
            // becomes 1920 WPF units.
            int screenRight = (int)(monitorInfo.rcWork.right / actualRatio);
            int screenLeft = (int)(monitorInfo.rcWork.left / actualRatio);
            int screenBottom = (int)(monitorInfo.rcWork.bottom / actualRatio);
            m_log.Debug("monitorInfo.rcWork.right: " + screenRight);
            m_log.Debug("monitorInfo.rcWork.left: " + screenLeft);
            m_log.Debug("monitorInfo.rcWork.bottom: " + screenBottom);


            // Only one horizontal correction applies. For example, right 1600 with width 400
            // against screenRight 1920 moves right to 1520. A window wider than the screen ends up
            // starting left of screenLeft.
            if ((right + width + margin) > screenRight)
            {
                m_log.Debug("Moving Point to prevent window from getting outside right of the screen");
                //Move The Point to left so the window doesn't go outside the display area i.e. Desktop area.
                right = screenRight - width - margin;
            }
            else if ((right < screenLeft))
            {
                //Move The Point to right so the window doesn't go outside the display area i.e. Desktop area.
                m_log.Debug("Moving Point to prevent window from getting outside left of the screen");
                right = screenLeft + margin;
            }

            // When the window would run past the work area bottom, it is pulled up so its bottom
            // meets screenBottom.
            if ((top + height + margin) > screenBottom)
            {
                m_log.Debug("Moving Point to prevent window from getting outside bottom of the screen");
                top = screenBottom - height - margin;
                if (IsAlwaysOnTop())
                {
                    // Lifts the window by a further taskbar thickness; for example, a taskbar top
                    // of 1000 and bottom of 1040 lowers top by 40.
                    top = top - taskbarBottom + taskbarTop;
                }
                                
            }

            // The casts truncate, so 439.7 becomes 439.
            return new System.Drawing.Point((int)right, (int)top);
        }

        private static bool IsIntersect(RECT a, MonitorRect b)
        {
            return (a.left > b.Position.Right || a.right < b.Position.Left || a.bottom < b.Position.Top || a.top > b.Position.Bottom);
        }

        /// <summary>
        /// ABM_GETTASKBARPOS fills appBar.rc and uEdge. A zero result throws, and neither
        /// CreatePoint nor GetTaskBarHeight catches it, so the exception propagates out of
        /// ShowMainWindow.
        /// </summary>
        private static MonitorRect GetTaskbarPosition()
        {
            APPBARDATA appBar = new APPBARDATA { hWnd = IntPtr.Zero };
            APPBARDATA taskBarState = new APPBARDATA { hWnd = IntPtr.Zero };
            appBar.cbSize = Marshal.SizeOf(appBar);
            IntPtr retval = SHAppBarMessage(ABMsg.ABM_GETTASKBARPOS, ref appBar);
            int isAutoHide = (int)SHAppBarMessage(ABMsg.ABM_GETSTATE, ref taskBarState);
            if (retval == IntPtr.Zero)
            {
                throw new Exception("Failed to determine the taskbars position and dimensions.");
            }

            // Converts edges into a Rect; for example, left 0, top 1040, right 1920, bottom 1080
            // gives width 1920 and height 40.
            System.Windows.Rect rect = new System.Windows.Rect(appBar.rc.left, appBar.rc.top, appBar.rc.right - appBar.rc.left, appBar.rc.bottom - appBar.rc.top);
            Alignment alignment;
            switch (appBar.uEdge)
            {
                case ABEdge.ABE_BOTTOM:
                    alignment = Alignment.Bottom;
                    break;

                case ABEdge.ABE_TOP:
                    alignment = Alignment.Top;
                    break;

                case ABEdge.ABE_LEFT:
                    alignment = Alignment.Left;
                    break;

                case ABEdge.ABE_RIGHT:
                    alignment = Alignment.Right;
                    break;

                // An unknown edge throws, so callers never receive a default alignment.
                default:
                    throw new ArgumentOutOfRangeException("uEdge", "An unexpected screen edge was detected.");
            }
            return new MonitorRect { Position = rect, Alignment = alignment };
        }

        enum TASKBAR_WIDGET_POSITION
        {
            TOP,
            BOTTOM,
            LEFT,
            RIGHT
        }

        /// <summary>
        /// Compares the primary screen's working area with its bounds. A full-width working area
        /// means the taskbar is at the top or bottom, chosen by whether the working area starts
        /// below 0. Otherwise a working area starting right of 0 means left, else right; for
        /// example, a left edge of 48 gives LEFT.
        /// </summary>
        TASKBAR_WIDGET_POSITION DetectDockAreaOfTaskbar()
        {
            //Assuming that  only one monitor present or the Taskbar is at primary monitor

            //we are in the phase where our taskbar is located at bottom or top
            if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width == System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width)
            {
                if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top > 0)
                    return TASKBAR_WIDGET_POSITION.TOP;
                else
                    return TASKBAR_WIDGET_POSITION.BOTTOM;
            }
            else
            {
                if (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left > 0)
                    return TASKBAR_WIDGET_POSITION.LEFT;
                else
                    return TASKBAR_WIDGET_POSITION.RIGHT;
            }
        }
        private static ILog m_log = LogManager.GetLogger(typeof(WindowsNativeMethod));
        /// <summary>
        /// Settings are read when ShowMainWindow runs, so a changed AlwaysOnTop takes effect the
        /// next time the window is shown.
        /// </summary>
        private static NorvaVan.Properties.Settings UserSettings = NorvaVan.Properties.Settings.Default;
    }
}
