/*
 * Handles Win32 messages sent to the main window through WndProc, which has the HwndSourceHook
 * signature. A power broadcast is only logged. The message matching WM_SHOWWINDOW makes the stored
 * ClippyBoard open, and both messages are marked handled.
 */
using System;
using System.Windows.Interop;
using log4net;
using System.Windows;

namespace NorvaVan
{
    /// <summary>
    /// This class handles window messages sent to the main window
    /// </summary>
    public class WndProcHandler
    {
        /// <summary>
        /// This is the window whose openApp is called, and it is set once by the constructor.
        /// </summary>
        ClippyBoard m_mainWindow = null;
        public const uint WM_SHOWWINDOW = 0x1800; 
        public const uint SW_RESTORE = 0x00000009;
        public const uint WINEVENT_OUTOFCONTEXT = 0;
        private ILog m_log = LogManager.GetLogger(typeof(WndProcHandler));

        #region ctor

        public WndProcHandler(ClippyBoard clipboard)
        {
            m_mainWindow = clipboard;
        }

        #endregion

        public void RegForPowerChanges()
        {            
        }
        const uint WM_POWERBROADCAST = 0x0218;
        const int PBT_POWERSETTINGCHANGE = 0x8013;

        #region WndProc

        /// <summary>
        /// WndProc always returns IntPtr.Zero. For messages it does not match, handled stays as it
        /// was received, so other hooks and default processing still see them.
        /// </summary>
        public IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ((uint)msg)
            {
                case WM_POWERBROADCAST:
                    m_log.Debug("Windows Sent WM_POWERBROADCAST");
                    // Setting handled after the debug log entry stops further processing of the
                    // power broadcast.
                    handled = true;
                    break;
                case WM_SHOWWINDOW:
                    {
                        m_mainWindow.openApp(true);
                        handled = true;
                    }
                    break;

            }

            return IntPtr.Zero;
        }

        #endregion
    }
}
