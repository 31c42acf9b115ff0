/*
 * Starts the program and holds its shared resources. On startup the machine check runs first, then
 * the single-instance check; a second copy signals the running copy's window, found by the product
 * name as its title, and quits. Only the first copy records how it was started and shows the
 * ClippyBoard window. AppResource holds the string table and the touch manager, and creates the
 * updater when first asked for it.
 */
using BiosCheck;
using log4net;
using NorvaVan.Properties;
using NorvaVan.Utilities;
using NorvaVanUtilities;
using System;
using System.IO;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WindowsNativeMethod = NorvaVan.Utilities.WindowsNativeMethod;

namespace NorvaVan
{
    /// <summary>
    /// The start: the machine check, then the single-instance hand-over, then the board.
    /// </summary>
    public partial class App : Application
    {
        private static readonly ILog m_log = LogManager.GetLogger(typeof(App));

        /// <summary>
        /// The program's shared resources: strings, images, the updater and the touch manager.
        /// </summary>
        public static AppResource L_Resource { get; } = new AppResource();

        /// <summary>
        /// Returns the same shared settings object as GetSettings and AppSettings.get.
        /// </summary>
        internal static Settings apr()
        {
            return Settings.Default;
        }

        internal static Settings GetSettings()
        {
            return Settings.Default;
        }

        internal static class AppSettings
        {
            internal static Settings get()
            {
                return Settings.Default;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // A machine that fails the check stops before the single-instance check and before any
            // window is made.
            if (!BiosLockUtil.isValidMachineToRun())
            {
                m_log.Error("This machine is not one the program runs on.");
                Shutdown();
                return;
            }

            if (!SingleInstanceHelper.AmIFirst())
            {
                // The running copy opens its board when its window gets this message.
                WindowsNativeMethod.PostMessage(WindowsNativeMethod.FindWindow(null, AssemblyInfoUtil.Product),
                    WndProcHandler.WM_SHOWWINDOW, IntPtr.Zero, IntPtr.Zero);
                // Shutdown does not end this method, so the return is needed to keep a second
                // board from being made.
                Shutdown();
                return;
            }

            // The start mode is recorded before the board is created.
            L_Resource.setTouchPoint(e.Args);
            MainWindow = new ClippyBoard();
            MainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // This also runs after the early Shutdown calls in OnStartup, because Shutdown raises
            // Exit.
            SingleInstanceHelper.Cleanup();
            base.OnExit(e);
        }

        public class AppResource
        {
            private readonly ResourceManager m_strings = new ResourceManager("NorvaVan.Resources.Strings", typeof(App).Assembly);
            private readonly TouchManager m_touchManager = new TouchManager();
            private IUpdater m_updater;
            /// <summary>
            /// Stays Other when there is no argument or the first argument names no value.
            /// </summary>
            private touch_point m_touchPoint = touch_point.Other;

            /// <summary>
            /// The UI text for the key, or the key itself when the string table lacks it.
            /// </summary>
            public string getString(string key)
            {
                // ResourceManager returns null for a missing key, so the key itself is shown
                // instead.
                return m_strings.GetString(key) ?? key;
            }

            public ImageSource getImageSource(string name)
            {
                return new BitmapImage(new Uri("pack://application:,,,/Icons/" + name + ".png", UriKind.Absolute));
            }

            public IUpdater getUpdater()
            {
                // The updater is created on the first call and reused after that.
                if (m_updater == null)
                {
                    m_updater = FakeUpdater.initUpdater();
                }
                return m_updater;
            }

            public TouchManager getTouchManager()
            {
                return m_touchManager;
            }

            public touch_point getTouchPoint()
            {
                return m_touchPoint;
            }

            /// <summary>
            /// The program's first argument names how it was started (AutoStart, TaskBar, Systray).
            /// </summary>
            internal void setTouchPoint(string[] args)
            {
                touch_point tp;
                // The match ignores case, so "taskbar" sets TaskBar. A numeric string also parses.
                if (args.Length > 0 && Enum.TryParse(args[0], true, out tp))
                {
                    m_touchPoint = tp;
                }
            }

            public bool isHPSA_ServiceRunning()
            {
                return UpdateUtil.isProcessRunning(UpdateUtil.HPSAWindowsServiceProcessName);
            }

            public bool isHPSA_Installed()
            {
                // The executable is looked for directly under the Program Files folder.
                return File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                    UpdateUtil.HPSAWindowsServiceExeName));
            }
        }
    }
}
