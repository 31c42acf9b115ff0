using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using NorvaVan.Utilities;
using WindowsNativeMethod = NorvaVan.Utilities.WindowsNativeMethod;

using NorvaVanUtilities;

using CustomWindowLib;

namespace NorvaVan
{
    /// <summary>
    /// The board as a window: its states (open, settings, minimized, closed to the tray), its
    /// size and place against the taskbar, the tray icon's clicks and menu, and the display.
    /// </summary>
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        private const uint WM_CANCELMODE = 0x001F;

        // displays seen at the last display change, for checkDisplayMode
        private int m_displayCount = System.Windows.Forms.SystemInformation.MonitorCount;

        #region window state

        /// <summary>
        /// Brings the board up against the taskbar; activate also gives it the focus. Reached
        /// from the tray (Open, a click on the icon), from a second start of the program
        /// (WndProcHandler) and from Window_Loaded. The analytics session starts with the first
        /// opening and ends in exitApp.
        /// </summary>
        public void openApp(bool activate)
        {
            m_log.Debug("openApp " + activate);
            showMaximized();
            GlideClipboard.Tracker().StartSession();
            if (activate)
            {
                Activate();
            }
        }

        private void showMaximized()
        {
            changeWindowState(ViewState.Maximized);
        }

        private void minimizeWindow()
        {
            changeWindowState(ViewState.Minimized);
        }

        /// <summary>
        /// Puts the board in a state and keeps it in UserSettings.WindowState (as a WindowMode
        /// name), which setAutoStartState reads at the next sign-in. last_window_state changes
        /// only when the state does, so a repeated call keeps the state before. Coming back on
        /// screen ends the time spent hidden or minimized, which is reported.
        /// </summary>
        private void changeWindowState(ViewState state)
        {
            m_log.Debug("changeWindowState " + current_window_state + " -> " + state);
            if (state != current_window_state)
            {
                last_window_state = current_window_state;
                current_window_state = state;
            }

            if (state == ViewState.Maximized || state == ViewState.Settings)
            {
                if (hidden_active)
                {
                    hidden_active = false;
                    TimeSpan hiddenTime = DateTime.Now - hiddenStartTime;
                    Task.Run(() => GlideClipboard.Tracker().sendHiddenTime(hiddenTime));
                }
                if (turtle_active)
                {
                    turtle_active = false;
                    TimeSpan turtleTime = DateTime.Now - turtleStartTime;
                    Task.Run(() => GlideClipboard.Tracker().sendTurtleTime(turtleTime));
                }
            }

            switch (state)
            {
                case ViewState.Maximized:
                    m_SettingsViewLoaded = false;
                    SettingsView.Visibility = Visibility.Collapsed;
                    Show();
                    WindowState = WindowState.Normal;
                    changeWindowsSize(state);
                    UserSettings.WindowState = WindowMode.Maximized.ToString();
                    break;
                case ViewState.Settings:
                    // set before the resize, so ClipWindow_SizeChanged keeps the user's height
                    m_SettingsViewLoaded = true;
                    SettingsView.Visibility = Visibility.Visible;
                    Show();
                    WindowState = WindowState.Normal;
                    changeWindowsSize(state);
                    UserSettings.WindowState = WindowMode.Settings.ToString();
                    break;
                case ViewState.Minimized:
                    WindowState = WindowState.Minimized;
                    turtle_active = true;
                    turtleStartTime = DateTime.Now;
                    UserSettings.WindowState = WindowMode.Minimized.ToString();
                    break;
                case ViewState.Closed:
                    Hide();
                    hidden_active = true;
                    hiddenStartTime = DateTime.Now;
                    UserSettings.WindowState = WindowMode.Closed.ToString();
                    break;
                case ViewState.FirstLaunch:
                    UserSettings.WindowState = WindowMode.FirstLaunch.ToString();
                    break;
            }
            UserSettings.Save();
        }

        /// <summary>
        /// The first-launch screens take the standard height, every other state the user's own
        /// height; neither goes past MaxHeight. The board is then put back against the taskbar.
        /// </summary>
        private void changeWindowsSize(ViewState state)
        {
            double height = (state == ViewState.FirstLaunch) ? desired_height : custom_height;
            Height = Math.Min(height, MaxHeight);
            TaskbarInfo.PositionWindow();
        }

        /// <summary>
        /// Started at sign-in, the board comes back as the user left it: one that was closed or
        /// minimized stays hidden in the tray (Window_Loaded hides it), any other opens.
        /// </summary>
        private void setAutoStartState()
        {
            hidden_active = UserSettings.WindowState == WindowMode.Closed.ToString() ||
                            UserSettings.WindowState == WindowMode.Minimized.ToString();
            if (hidden_active)
            {
                hiddenStartTime = DateTime.Now;
            }
        }

        #endregion

        #region settings view

        private void toggleSettingsVisibility()
        {
            if (current_window_state == ViewState.Settings)
            {
                showMaximized();
            }
            else
            {
                changeWindowState(ViewState.Settings);
            }
        }

        /// <summary>
        /// The header's way into the settings (its settings button and gear icon).
        /// </summary>
        private void GlideSettingsBehavior(object sender, RoutedEventArgs e)
        {
            SettingsView.access = settings_access.TopBar;
            GlideClipboard.Tracker().sendButtonClick(button_action.SettingClicked, screens.TopBar);
            changeWindowState(ViewState.Settings);
        }

        private void BackButton_MouseLeftButttonUp(object sender, MouseButtonEventArgs e)
        {
            GlideClipboard.Tracker().sendButtonClick(button_action.BackClicked, screens.settings);
            showMaximized();
        }

        #endregion

        #region header and tray

        /// <summary>
        /// The header's close puts the board away in the tray; the program goes on running.
        /// </summary>
        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            changeWindowState(ViewState.Closed);
            GlideClipboard.Tracker().sendButtonClick(button_action.CloseClicked, screens.TopBar);
        }

        /// <summary>
        /// A left click on the tray icon opens the board; the right button opens the canvas menu
        /// by itself. hideCanvasMenu calls this with null arguments, which opens the board too.
        /// </summary>
        private void M_notifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e != null && e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            openApp(true);
        }

        /// <summary>
        /// Opens the tray's canvas menu at the icon, as a right click does. NotifyIcon keeps that
        /// call private, so it is reached by reflection, as WindowsNativeMethod reads its fields.
        /// </summary>
        private void ShowCanvasMenu()
        {
            typeof(System.Windows.Forms.NotifyIcon).GetMethod("ShowContextMenu", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(m_notifyIcon, null);
        }

        /// <summary>
        /// Closes the canvas menu if it is open. The menu belongs to the tray icon's hidden
        /// WinForms window (NotifyIcon's private "window"), and a menu closes when its owner gets
        /// WM_CANCELMODE. The message is posted, so this may run off the UI thread.
        /// </summary>
        private void clearwfh()
        {
            System.Windows.Forms.NativeWindow window = (System.Windows.Forms.NativeWindow)typeof(System.Windows.Forms.NotifyIcon)
                .GetField("window", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_notifyIcon);
            WindowsNativeMethod.PostMessage(window.Handle, WM_CANCELMODE, IntPtr.Zero, IntPtr.Zero);
        }

        #endregion

        #region activity

        /// <summary>
        /// The idle count: ClippyBoard_Activated starts it and ClippyBoard_Deactivated starts it
        /// again, so it runs out IDLE_TIME_OUT_SECONDS after the user last came to or left the
        /// board.
        /// </summary>
        private void setupActivityTimer()
        {
            m_ActivityTimer = new DispatcherTimer();
            m_ActivityTimer.Interval = TimeSpan.FromSeconds(Constants.IDLE_TIME_OUT_SECONDS);
            m_ActivityTimer.Tick += ActivityTimer_Tick;
        }

        /// <summary>
        /// With "minimize on idle" set, an open board the user has left alone is minimized.
        /// </summary>
        private void ActivityTimer_Tick(object sender, EventArgs e)
        {
            m_ActivityTimer.Stop();
            if (UserSettings.MinimizeOnIdle && !IsActive && current_window_state == ViewState.Maximized)
            {
                minimizeWindow();
            }
        }

        private void ClippyBoard_Deactivated(object sender, EventArgs e)
        {
            m_ActivityTimer.Stop();
            m_ActivityTimer.Start();
        }

        /// <summary>
        /// On activation the clips' times ("5m ago") and the tray's title are brought up to date.
        /// </summary>
        private async Task refreshView()
        {
            SetTimeStamp();
            await refreshWindowTitle();
        }

        #endregion

        #region canvas

        /// <summary>
        /// Until the board has loaded, the canvas takes no drop and the entry box no text;
        /// initializeTiles lifts this.
        /// </summary>
        private void suspendCanvasForEntry()
        {
            setClipBoardFunction(true);
        }

        /// <summary>
        /// Once loaded, the canvas and the entry box take clips again, and a user who has not
        /// finished first use starts on the first-launch tiles: the mobile apps, then pairing.
        /// </summary>
        private void initializeTiles()
        {
            setClipBoardFunction(false);
            if (!UserSettings.FirstUseComplete)
            {
                ShowAppsControl();
            }
        }

        /// <summary>
        /// Shows the result of checkForInternetConnection: the no-internet error while there is
        /// none, and takes that error away once there is.
        /// </summary>
        private void internetDetectedDisplay()
        {
            if (!internetDetected)
            {
                ShowError(GlideClipboard.error_codes.NoInternetConnectivity);
            }
            else if (GetErrorCode(errorMessage) == GlideClipboard.error_codes.NoInternetConnectivity)
            {
                errorMessage.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region display and platform

        /// <summary>
        /// Names the display change OnSystemDisplaySettingsChanged handles, by the word it
        /// compares: 31179 no display is left; 31268 a display is back after there was none;
        /// 31233 displays were added or removed; 31212 the open board lies outside every display;
        /// 31144 the work area changed size. Any other change (colour depth, say) gives an empty
        /// word and the default handling.
        /// </summary>
        private string checkDisplayMode()
        {
            int lastDisplayCount = m_displayCount;
            m_displayCount = System.Windows.Forms.SystemInformation.MonitorCount;

            if (m_displayCount == 0)
                return StringDecoder.Decode(31179);
            if (lastDisplayCount == 0)
                return StringDecoder.Decode(31268);
            if (m_displayCount != lastDisplayCount)
                return StringDecoder.Decode(31233);

            Rect desktop = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop,
                SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            if (IsVisible && !desktop.IntersectsWith(new Rect(Left, Top, ActualWidth, ActualHeight)))
                return StringDecoder.Decode(31212);

            if (SystemParameters.WorkArea.Size != workArea.Size)
                return StringDecoder.Decode(31144);

            return string.Empty;
        }

        /// <summary>
        /// Runs off the UI thread: a PC with tablet input (touch or pen) counts as a tablet.
        /// </summary>
        private void determinePlatformType()
        {
            m_log.Debug("platform type: " + (SystemParameters.IsTabletPC ? deviceType.tablet : deviceType.pc));
        }

        #endregion
    }
}
