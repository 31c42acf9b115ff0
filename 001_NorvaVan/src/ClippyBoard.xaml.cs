/*
 * Runs the clipboard board's main window. The constructor connects the server connection, builds
 * the tray icon and its menu, wires the header, settings, pairing, update and disk-full controls
 * to handlers, and creates the timers. Update checks start on a System.Timers timer, first after
 * five seconds and then daily. They run on a pool thread, store UpdateInfo and queue
 * checkForUpdateNotification on the dispatcher, which shows the update tip once until a later
 * check finds an update again. Display-setting changes are routed by a mode string to resize,
 * minimize, menu or reconnect paths. current_window_state, last_window_state and
 * updateNotificationSeen are shared across these paths.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using NorvaVanUtilities;
using System.Collections.Generic;
using System.Windows.Forms;
using ContextMenu = System.Windows.Forms.ContextMenu;
using MenuItem = System.Windows.Forms.MenuItem;
using log4net;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Microsoft.Win32;
using NorvaVan.Utilities;
using NorvaVan.Server;
using System.Windows.Documents;
using System.Drawing;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using System.Globalization;
using CustomWindowLib;
using System.Windows.Interop;
using static NorvaVan.Utilities.GlideClipboard;
using System.Timers;
using Timer = System.Timers.Timer;
using NorvaVan.Properties;
using System.Windows.Media.Effects;

namespace NorvaVan
{
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {


        #region private members

        /// <summary>
        /// Found lazily by AttachScrollHandlers on the first touch scroll, and reused after that.
        /// </summary>
        ScrollViewer _ClipPanelScrollViewer;

        /// <summary>
        /// Backing store for mClipTypeCollection. Its Count decides whether the empty-canvas
        /// control collapses after an update is dismissed.
        /// </summary>
        readonly ClipControlCollection<ClipControl> _mClipTypeCollection = new ClipControlCollection<ClipControl>();
        /// <summary>
        /// The initial count of 1 lets one holder in at a time, so it works as a mutual-exclusion
        /// lock for callers that wait on it.
        /// </summary>
        private SemaphoreSlim mClipLock = new SemaphoreSlim(1);

        private bool mInitializingService = false;

        // for sizing the window
        private WndProcHandler m_WndProchandler;

        /// <summary>
        /// Reset to 0 on every resizeWindowPosition call, and set from TaskbarInfo only while the
        /// taskbar is shown.
        /// </summary>
        private double taskBarThickness = 0;
        private bool m_WindowLoaded;
        private bool m_SettingsViewLoaded;
        private bool m_temporaryResize;
        /// <summary>
        /// Set by analysisComplete from appUpdater.hasUpdates. When true, the update control
        /// switches to its update-available text.
        /// </summary>
        bool updateDownloaded = false;

        /// <summary>
        /// Initialized before the constructor body runs, so the constructor can subscribe
        /// analysisComplete to it.
        /// </summary>
        private IUpdater appUpdater = App.L_Resource.getUpdater();
        System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentUICulture;

        /// <summary>
        /// A single localized title, passed to appUpdater.hasUpdates when analysis completes.
        /// </summary>
        private string[] titles = {App.
                L_Resource.getString(StringDecoder.Decode(32657))};
        private Properties.Settings UserSettings = Properties.Settings.Default;
        private string HPSSoftwareLocation = "";

        /// <summary>
        /// States used by changeWindowState and changeWindowsSize. last_window_state records where
        /// the pairing screen's Back returns to.
        /// </summary>
        enum ViewState
        {
            FirstLaunch,
            Normal,
            Maximized,
            Minimized,
            TopBar,
            Settings,
            Closed,
            MenuClosed
        }

        /// <summary>
        /// Both start as Closed until a state change updates them.
        /// </summary>
        private ViewState current_window_state = ViewState.Closed;
        private ViewState last_window_state = ViewState.Closed;

        private IServerConnection m_ServerConnection = null;

        /// <summary>
        /// Created in setupServerConnectionProperties, then disposed and set to null in exitApp.
        /// </summary>
        NotifyIcon m_notifyIcon = null;

        /// <summary>
        /// A System.Timers timer, so its Elapsed handler runs on a thread-pool thread, not the UI
        /// thread.
        /// </summary>
        Timer checkForUpdatesTimer;

        bool m_updateAvailable;
        UpdateJson updateJson;

        /// <summary>
        /// Holds the entry text that CmdExecuted captures after a Paste command has been handled.
        /// </summary>
        private string EntryPasted = "";

        private bool internetDetected = false;
        private SysTray m_sysTray;

        /// <summary>
        /// Set to tick once a minute in the constructor and drives the tray title refresh. The
        /// constructor does not start it.
        /// </summary>
        private DispatcherTimer refreshTimer = new DispatcherTimer();

        // Device Manager
        DeviceManager mDeviceManager = new DeviceManager();

        private double custom_height;
        /// <summary>
        /// Gates checkForUpdateNotification. While false, the next call shows the update tip. A
        /// timed check that finds an update sets it back to false.
        /// </summary>
        private bool updateNotificationSeen = false;
        private bool updateAnalysisComplete = false;
        private Rect workArea = SystemParameters.WorkArea;

        // distraction free mode member stuf

        private System.Windows.Controls.UserControl settingsClosedControl;

        bool hidden_active = false;
        DateTime hiddenStartTime;
        bool turtle_active = false;
        DateTime turtleStartTime;
        DispatcherTimer m_ActivityTimer;

        // Context menu elements
        System.Windows.Forms.ContextMenu canvasMenu = new System.Windows.Forms.ContextMenu();
        MenuItem menuOpen = new MenuItem();
        MenuItem menuSettings = new MenuItem();
        MenuItem menuExit = new MenuItem();

        // Network Wrapper and UserActions
        NetworkListManagerWrapper m_NetworkListManager;
        bool m_UserDismissedNetworkError = false;
        public bool m_ContextMenuOpen = false;
        NetworkChangeHandler m_NetChangeHlr;

        private Dictionary<string, DeviceControl> deviceControlDictionary;
        private Dictionary<string, PairedControl> pairedControlDictionary;

        GlideToolTipManager m_GlideToolTipManager;

        bool analaysisRunning = false;
        private bool gettingHPSA;
        #endregion

        /// <summary>
        /// Returns the same collection instance on every read, so XAML bindings through DataContext
        /// always see one list.
        /// </summary>
        public ClipControlCollection<ClipControl> mClipTypeCollection
        {
            get { return _mClipTypeCollection; }
        }

        private bool isBlocked { get; set; }

        public string DeviceID { get; set; }

        public UpdateUtil.updateInfo UpdateInfo { get; set; }

        /// <summary>
        /// The hook is added here because the HwndSource exists only after the window handle is
        /// created. m_WndProchandler is already set, because the constructor runs before this
        /// override.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            //get the handle of the Window by using PresentationSource

            (PresentationSource.FromVisual(this) as HwndSource).AddHook(new HwndSourceHook(m_WndProchandler.WndProc));
        }

        /// <summary>
        /// The order of setup steps matters. setupServerConnectionProperties creates m_notifyIcon,
        /// and both the SysTray constructor and setContextMenuLanguage use that icon, so it must
        /// run first.
        /// </summary>
        public ClippyBoard()
        {

            m_log.Debug(StringDecoder.Decode(32677));

            InitializeComponent();

            // The error control starts tagged as Success, so no error code is set before any work
            // runs.
            errorMessage.Tag = error_codes.Success;

            log4net.Config.XmlConfigurator.Configure();
            m_log.Debug(StringDecoder.Decode(32718));

            // all other startup items

            m_WndProchandler = new WndProcHandler(this);
	        setupServerConnectionProperties();

            appUpdater.RunAnalaysisComplete += analysisComplete;
            m_sysTray = new SysTray(m_notifyIcon, updatesAvailable());
            setContextMenuLanguage();

            setupHeaderControlEvents();

            setupGlideToolTipManager();
            setupActivityTimer();

		    suspendCanvasForEntry();

            deviceControlDictionary = new Dictionary<string, DeviceControl>();
            pairedControlDictionary = new Dictionary<string, PairedControl>();
            // The back icon and the settings label share one handler, so either returns from
            // settings the same way.
            SettingsView.PairDevice.MouseLeftButtonDown += PairDevice_MouseLeftButtonDown;
            SettingsView.BackIcon.MouseLeftButtonDown += BackButton_MouseLeftButttonUp;
            SettingsView.SettingsLabel.MouseLeftButtonDown += BackButton_MouseLeftButttonUp;
            SystemEvents.DisplaySettingsChanged += new EventHandler(OnSystemDisplaySettingsChanged);
            SettingsView.Clear.MouseLeftButtonDown += clearClip_Click;

            // Bindings in the XAML resolve against this window's public properties, such as
            // mClipTypeCollection and DeviceID.
            DataContext = this;   // for data binding

            pairControl.GoBack.MouseLeftButtonDown += PairControl_GoBack_MouseLeftButtonDown;
            diskFullMessage.Clear.Click += DiskFullClear_OnClick;

            diskFullMessage.ClearOk.Click += DiskFullClearOk_OnClick;
            diskFullMessage.ClearCancel.Click += DiskFullClearCancel_OnClick;

            // TimeSpan(0, 1, 0) means 0 hours, 1 minute and 0 seconds, so refreshTime fires every
            // 60 seconds once the timer is started.
            refreshTimer.Tick += new EventHandler(refreshTime);
            refreshTimer.Interval = new TimeSpan(0, 1, 0);

            // Check For Updates
            checkForUpdatesTimer = new Timer(Constants.SEC_IN_MS * 5d);
            // The first Elapsed fires after five seconds, and the handler then raises Interval to
            // a day.
            checkForUpdatesTimer.Elapsed += checkForUpdatesTimer_Elapsed_void;
            checkForUpdatesTimer.Enabled = true;
            checkForUpdatesTimer.Start();

            // Returning users never see the pairing control at startup.
            if (UserSettings.FirstUseComplete)  // it's not the first time user is using the app
            {
                pairControl.Visibility = Visibility.Collapsed;
            }

            appsControl.Skip.MouseLeftButtonDown += Skip_MouseLeftButtonDown;
            appsControl.Back.MouseLeftButtonDown += OnBackClicked;
            updateControl.Update.Click += BtnUpdate_Click;
            updateControl.ControlDismissed += dismissedUpdate;

            // handledEventsToo is true, so CmdExecuted still runs after the TextBox has marked the
            // Paste as handled. That is why the handler requires e.Handled.
            AddNew.AddHandler(CommandManager.ExecutedEvent, new RoutedEventHandler(CmdExecuted), true);

            // Resize true for full version
            Resize = UserSettings.LearnSeries2Complete;
            m_log.Debug(StringDecoder.Decode(32732) + Resize);

            // Size limits and resize edges are set first, then the window is positioned against
            // the taskbar.
            resizeWindowPosition();
            TaskbarInfo.PositionWindow();

            // A network summary change triggers a background connectivity read. Its result comes
            // back through ConnectivityRead, handled by NetworkConnectivityChanged.
            m_NetChangeHlr = new NetworkChangeHandler(new EventHandler(networkSummaryChanged));
            GeoMapping.L_NetPoller.ConnectivityRead += NetworkConnectivityChanged;


            m_log.Debug(StringDecoder.Decode(32742));
        }

        #region UICHANGES
        /// <summary>
        /// Depth-first search of the visual tree. Each child is tested, then searched fully before
        /// its next sibling, and the first match wins. Example: Grid &gt; Border &gt; ScrollViewer:
        /// the Border is not a match, recursion into it finds the ScrollViewer, and that is
        /// returned. Returns null if nothing matches, including before templates have created the
        /// visual children.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }

                T childOfChild = FindChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        /// <summary>
        /// Same search over the logical tree. Children that are not DependencyObjects, such as
        /// plain strings, are neither matched nor searched further.
        /// </summary>
        private static T FindChild1<T>(DependencyObject depObj) where T : DependencyObject
        {
            foreach (object rawChild in LogicalTreeHelper.GetChildren(depObj))
            {
                if (rawChild is T correctlyTyped)
                {
                    return correctlyTyped;
                }

                if (rawChild is DependencyObject child2)
                {
                    T foundChild = FindChild1<T>(child2);
                    if (foundChild != null) return foundChild;
                }
            }

            return null;
        }

		/// <summary>
		/// Runs its body once. Later calls see a non-null field and return, so the touch manager's
		/// scroll events are not subscribed twice.
		/// </summary>
		private void AttachScrollHandlers()
        {
	        if (_ClipPanelScrollViewer == null)
	        {
		        _ClipPanelScrollViewer = FindChild<ScrollViewer>(ClipPanel);
		        // The touch manager is given the same scroll viewer that the page handlers below
		        // scroll.
		        App.L_Resource.getTouchManager().scrollViewer = _ClipPanelScrollViewer;
		        App.L_Resource.getTouchManager().ScrollUp += OnScrollUp;
				App.L_Resource.getTouchManager().ScrollDown += OnScrollDown;
	        }
        }

        private void OnScrollDown(object sender, EventArgs e)
        {
	        // Makes sure the viewer has been looked up before it is used, since a scroll event may
	        // arrive before any other lookup.
	        AttachScrollHandlers();
	        m_log.Debug(StringDecoder.Decode(30733) + _ClipPanelScrollViewer.VerticalOffset + StringDecoder.Decode(30760) +
	                    ((System.Windows.Controls.Primitives.ScrollEventArgs) e).NewValue);

	        // PageDown moves the content by one viewport height. The gesture is then reported to
	        // the tracker.
	        _ClipPanelScrollViewer.PageDown();
	        GlideClipboard.Tracker().sendGesture(clip_gesture.ScrollDown);
        }

        private void OnScrollUp(object sender, EventArgs e)
        {
	        AttachScrollHandlers();
	        m_log.Debug(StringDecoder.Decode(30756) + _ClipPanelScrollViewer.VerticalOffset + StringDecoder.Decode(30760) +
	                    ((System.Windows.Controls.Primitives.ScrollEventArgs) e).NewValue);

	        // PageUp moves the content up by one viewport height, the mirror of OnScrollDown.
	        _ClipPanelScrollViewer.PageUp();
	        GlideClipboard.Tracker().sendGesture(clip_gesture.ScrollUp);
		}

        /// <summary>
        /// After the dismissal is reported, the empty-canvas control is hidden only when there is
        /// at least one clip to show.
        /// </summary>
        private void dismissedUpdate(object sender, EventArgs e)
        {
	        Tracker().sendUpdate_DismissClicked(UpdateInfo.forced);
	        if (_mClipTypeCollection.Count > 0)
            {
	            CollapseEmptyCanvasControl();
            }
        }

        // this intercepts the control + v before the textbox does
        // so we can resize the entry
        private void CmdExecuted(object target, RoutedEventArgs e)
        {
            // Class handlers run before instance handlers, so the TextBox has already inserted the
            // pasted text when Text is read here.
            if (((ExecutedRoutedEventArgs)e).Command == ApplicationCommands.Paste && e.Handled)
            {
                EntryPasted = AddNew.Text;
            }
        }

        /// <summary>
        /// Five tips are registered in order. When the manager reports them complete, the update
        /// notification check runs.
        /// </summary>
        private void setupGlideToolTipManager()
        {
            m_GlideToolTipManager = new GlideToolTipManager();
            m_GlideToolTipManager.GlideToolTipCompleted += GlideToolTipManager_GlideToolTipCompleted;
            m_GlideToolTipManager.AddToolTip(Tip1);
            m_GlideToolTipManager.AddToolTip(Tip2);
            m_GlideToolTipManager.AddToolTip(Tip3);
            m_GlideToolTipManager.AddToolTip(Tip4);
            m_GlideToolTipManager.AddToolTip(Tip5);
        }
        private void GlideToolTipManager_GlideToolTipCompleted(object sender, EventArgs e)
        {
            checkForUpdateNotification(UpdateInfo.forced);
        }
        /// <summary>
        /// Polls every two seconds on a pool thread until the service reports it is running. It
        /// then restarts the update timer, refreshes UpdateInfo, and queues the notification on the
        /// dispatcher because that method touches UI.
        /// </summary>
        private async void checkForUpdatesProcessing()
        {
            await Task.Run(() => {

                do
                {
                    Thread.Sleep((int)(Constants.SEC_IN_MS * 2));
                } while (!App.L_Resource.isHPSA_ServiceRunning());  // do While servce starting

                checkForUpdatesTimer?.Start();

                UpdateInfo = UpdateUtil.isUpdateAvailable();
                m_updateAvailable = UpdateInfo.available;

                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {
                    checkForUpdateNotification(UpdateInfo.forced);
                }));
            });
        }

        /// <summary>
        /// Keeps the connectivity read off the UI thread. Results are delivered through the
        /// poller's ConnectivityRead event.
        /// </summary>
        private async void networkSummaryChanged(object sender, EventArgs e)
        {
            await Task.Run(() =>
            {
                GeoMapping.L_NetPoller.readConnectivity();
            });
        }

        /// <summary>
        /// Runs when the refresh time elapses during analysis, and rebuilds the clip list's
        /// virtualization.
        /// </summary>
        private void refreshTimeElapsedDuringAnalysis()
        {
            mClipTypeCollection.RedoVirtualization();
        }
        /// <summary>
        /// Resets the update control to the update-available state. The dismissed and applying
        /// flags are cleared, Close and Update are shown, and GetHPSA is hidden.
        /// </summary>
        private void setUpdatesAvailableText()
        {
            updateControl.Message.Text = App.L_Resource.getString(StringDecoder.Decode(30797));
            updateControl.Update.Content = (App.L_Resource.getString(StringDecoder.Decode(30831)));
            updateControl.Close.Visibility = Visibility.Visible;
            updateControl.isDismissed = false;
            updateControl.isApplying = false;
            updateControl.GetHPSA.Visibility = Visibility.Hidden;
            updateControl.Update.Visibility = Visibility.Visible;
            updateControl.Visibility = Visibility.Visible;
            m_log.Debug(StringDecoder.Decode(30843));
            Tracker().sendUpdateBadge(UpdateInfo.forced);
        }
        /// <summary>
        /// The modal dialog takes this window's size and is centered on it. ShowDialog blocks until
        /// the dialog closes, so the badge event is sent afterwards.
        /// </summary>
        private void showUpdateSplash()
        {
            m_log.Debug(StringDecoder.Decode(30849));
            GetUpdateDialog getUpdateDialog = new GetUpdateDialog()
            {
                UpdateForced = UpdateInfo.forced,
                Height = this.Height,
                Width = this.Width,
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            getUpdateDialog.ShowDialog();
            Tracker().sendUpdateBadge(UpdateInfo.forced);
        }

        /// <summary>
        /// One flag drives three controls. true turns off drag-and-drop on the root grid and
        /// disables both the canvas and entry grids.
        /// </summary>
        private void setClipBoardFunction(bool isBlocking)
        {
            isBlocked = isBlocking;
            RootGrid.AllowDrop = !isBlocking;
            CanvasGrid.IsEnabled = !isBlocking;
            EntryGrid.IsEnabled = !isBlocking;
        }

        /// <summary>
        /// The flags are set on the thread that raises the event, and the UI changes are queued on
        /// the application dispatcher. The catch covers only this synchronous part, not the queued
        /// action.
        /// </summary>
        private void analysisComplete(object sender, EventArgs e)
        {
            try
            {
                updateDownloaded = appUpdater.hasUpdates(titles);
                updateAnalysisComplete = true;
                updateControl.isDismissed = false;
                Task.Run(() => GlideClipboard.Tracker().analysisComplete());
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => {

                if (updateDownloaded)
                {
                    setUpdatesAvailableText();
                }
                // On first use, the application opens once the service is running, using the
                // dashboard open time.
                if (UserSettings.FirstUseComplete == false)
                {
                    openApplicationIfServiceRunning(Constants.DASHBOARD_OPEN_TIME_MS);
                }
                }));

            }
            catch (Exception ex)
            {
                m_log.Error(StringDecoder.Decode(30910) + ex.Message + StringDecoder.Decode(30903) + ex.StackTrace);
            }
        }

        /// <summary>
        /// Connects the header's minimize, exit, settings, gear and close elements to their
        /// handlers.
        /// </summary>
        private void setupHeaderControlEvents()
        {
            headerControl.Minimize.MouseLeftButtonDown += OnMinimizeClicked;
            headerControl.GlideExit.Click += ExitButton_OnClick;
            headerControl.GlideSettings.Click += GlideSettingsBehavior;
            headerControl.GearIcon.MouseLeftButtonDown += GearIcon_MouseLeftButtonDown;
            headerControl.Close.MouseLeftButtonDown += Close_MouseLeftButtonDown;
        }

        private void GearIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The settings view opens when the left button is pressed.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                GlideSettingsBehavior(sender, e);
                // The settings behavior runs before the state change, so the view is in place when
                // the state becomes Settings.
                changeWindowState(ViewState.Settings);
            }
        }

        /// <summary>
        /// Puts the update control into its applying state: the message is replaced, Update is
        /// hidden and the spinner is shown. The click is reported in the background.
        /// </summary>
        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            updateControl.Message.Text = App.L_Resource.getString(StringDecoder.Decode(30927));
            updateControl.Update.Visibility = Visibility.Collapsed;
            updateControl.Spinner.Visibility = Visibility.Visible;
            updateControl.Spinner.Show(true);
            updateControl.isApplying = true;

            Task.Run(() => GlideClipboard.Tracker().userClickUpdate());
        }

        /// <summary>
        /// Clip and device handlers are added with +=, while the activity handler is assigned with
        /// =, replacing any handler set earlier.
        /// </summary>
        private void setupServerConnectionProperties()
        { 
            m_ServerConnection = ServerConnectionFactory.getServerConnection();
            m_notifyIcon = new NotifyIcon();
            m_notifyIcon.MouseClick += M_notifyIcon_MouseClick;
            ShowInTaskbar = true;


            m_ServerConnection.ClipsChangedHandler += clipListChanged;
            m_ServerConnection.DevicesChangedHandler += devicesListChanged;
            m_ServerConnection.GlideActivityChangedHandler = glideActivityChanged;

        }
        /// <summary>
        /// Cancel only hides the dialog and uploads the newest log in the background. No clips are
        /// cleared.
        /// </summary>
        private void DiskFullClearCancel_OnClick(object sender, RoutedEventArgs e)
        {
            diskFullMessage.Visibility = Visibility.Collapsed;
            Task.Run(LogUploader.uploadMostRecentlyCreatedLog);
        }
        /// <summary>
        /// Tooltips and the canvas menu are dismissed before the clips are cleared on the server in
        /// the background, and then on the board.
        /// </summary>
        private void DiskFullClearOk_OnClick(object sender, RoutedEventArgs e)
        {

            m_GlideToolTipManager.DismissAll();
            hideCanvasMenu();

            diskFullMessage.Visibility = Visibility.Collapsed;
            clearCanvas();
        }

        /// <summary>
        /// Back from the apps screen reports the click and toggles the pair-phone state.
        /// </summary>
        private void OnBackClicked(object sender, MouseButtonEventArgs e)
        {
            Tracker().sendButtonClick(button_action.BackClicked, screens.InstallMobileApps);
            togglePairPhone(true);
        }

        /// <summary>
        /// During first launch, Back returns to the apps screen. Otherwise the window goes back to
        /// the size of the state it was in before pairing.
        /// </summary>
        private void PairControl_GoBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Tracker().sendButtonClick(button_action.BackClicked, screens.pinPC);
            if (last_window_state == ViewState.FirstLaunch)
            {
                Tracker().windowViewed(screens.InstallMobileApps);
                appsControl.Visibility = Visibility.Visible;
                pairControl.Visibility = Visibility.Collapsed;
            }
            else
            {
                changeWindowsSize(last_window_state);
            }
        }

        private void ExitButton_OnClick(object sender, RoutedEventArgs e)
        {
            exitApp(screens.TopBar);
        }

        /// <summary>
        /// Settings are saved before the window is hidden, and the clips and device list before the
        /// icon is disposed. m_notifyIcon is null afterwards, so nothing may use it once exit has
        /// started. Logs are uploaded last, then the application shuts down (it runs with
        /// ShutdownMode OnExplicitShutdown).
        /// </summary>
        private void exitApp(screens source)
        {
            m_log.Debug(StringDecoder.Decode(30940));

            // If first use never finished, the window is first put into the FirstLaunch state
            // before the settings are saved.
            if (!UserSettings.FirstUseComplete) { changeWindowState(ViewState.FirstLaunch); }

            UserSettings.CustomHeight = custom_height;
            UserSettings.Save();
            Visibility = Visibility.Hidden;

            saveClipBoard();
            saveDeviceList();
            GlideClipboard.Tracker().EndSession();
            GlideClipboard.Tracker().sendButtonClick(button_action.ExitClicked, source);
            m_notifyIcon.Dispose();
            m_notifyIcon = null;

	        m_log.Debug(StringDecoder.Decode(30945));
			LogUploader.forceLogUpload();  // upload logs on exit
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Starts the three connections in parallel. If any fails, the await rethrows the first
        /// exception, and only that one is logged. The dictionary keys only label the tasks.
        /// </summary>
        private async Task appConnections()
        {
            Dictionary<string, Task> tasks = new Dictionary<string, Task>
            {
                { "P_CMActions", Task.Run(P_CMActions.connectGC3) },
                { "P_Listener", Task.Run(P_Listener.connect) },
                { "P_UAListener", Task.Run(P_UAListener.connect) }

            };

            // Wait for client connections to all servers
            try
            {
                await Task.WhenAll(tasks.Values);
            }
            catch (Exception ex)
            {
                m_log.Error((string.Format("<error: {0}, stacktrace: {1}", ex.GetType().ToString(), ex.StackTrace)));
            }
        }

        private void Skip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The pairing control is shown before the skip is reported.
            ShowParingControl();
            Tracker().sendButtonClick(button_action.SkipClicked, screens.InstallMobileApps);
        }


        /// <summary>
        /// Records FirstLaunch as the last state, so Back from pairing returns to the apps screen.
        /// </summary>
        public void ShowParingControl()
        {
            togglePairPhone(false);
            last_window_state = ViewState.FirstLaunch;
            appsControl.Visibility = Visibility.Collapsed;
            pairControl.Visibility = Visibility.Visible;
            Tracker().windowViewed(screens.pinPC);
        }

        public void ShowAppsControl()
        {
            // Marked as a temporary resize before the size changes to FirstLaunch.
            m_temporaryResize = true;
            changeWindowsSize(ViewState.FirstLaunch);
            togglePairPhone(false);

            last_window_state = ViewState.FirstLaunch;
            appsControl.Visibility = Visibility.Visible;
            pairControl.Visibility = Visibility.Collapsed;

            // if user has already done first time use, he must have connection, so show back arrow on apps otherwise
            // no back arrow
            if (UserSettings.FirstUseComplete)

            {
                appsControl.Back.Visibility = Visibility.Visible;
            }
        }

        private void OnMinimizeClicked(object sender, MouseButtonEventArgs e)
        {
            minimizeWindow();
            GlideClipboard.Tracker().sendButtonClick(button_action.MinimizeClicked);
        }

        /// <summary>
        /// Switches the disk-full control from its prompt to its confirm buttons, and reports the
        /// dialog in the background.
        /// </summary>
        private void DiskFullClear_OnClick(object sender, RoutedEventArgs e)
        {
            diskFullMessage.ClearConfirm.Visibility = Visibility.Visible;
            diskFullMessage.ClearPrompt.Visibility = Visibility.Collapsed;
            Task.Run(() => Tracker().diskFullDialogDisplayed());
        }

        /// <summary>
        /// The check runs on a pool thread. When called from the UI thread, the display update
        /// resumes there after the await.
        /// </summary>
        private async void checkForInternetConnection()
        {
            internetDetected = await Task.Run(() => GlideClipboard.Tracker().isUserConnectedToInternet());
            internetDetectedDisplay();
        }
        /// <summary>
        /// Waits two seconds on a pool thread, then shows the update tip and marks it seen, so
        /// later calls do nothing until a timed check resets the flag. UpdateInfo.update is cached
        /// in updateJson.
        /// </summary>
        private async void checkForUpdateNotification(bool forced)
        {
            if (updateNotificationSeen == false)
            {
                await Task.Run(() => Thread.Sleep((int)(Constants.SEC_IN_MS * 2)));
                updateUIForUpdateNotification(!updateNotificationSeen);
                Tip5.UpdateTip(true);
                m_GlideToolTipManager.ShowToolTip(Tip5);
                updateNotificationSeen = true;
                updateJson = UpdateInfo.update;
            }
        }
        /// <summary>
        /// Raised on a thread-pool thread, not the UI thread. checkForUpdateNotification changes UI
        /// elements, so it is queued on the dispatcher.
        /// </summary>
        private void checkForUpdatesTimer_Elapsed_void(object sender, ElapsedEventArgs e)
        {
            m_log.Debug(StringDecoder.Decode(30976));

            // UpdateInfo is refreshed on every tick, even when the service is not running.
            UpdateInfo = UpdateUtil.isUpdateAvailable();
            if (App.L_Resource.isHPSA_ServiceRunning())
            {
                // Re-enables the notification when a check finds an update. Example: 5 s first
                // interval → DAY_IN_MS from then on.
                if (UpdateInfo.available)
                {
                    updateNotificationSeen = false;  // we found an update now so make notification available
                }
                // The interval is raised only while it is shorter than a day, so after the first
                // run this check does nothing.
                if (checkForUpdatesTimer.Interval < Constants.DAY_IN_MS)
                {
                    checkForUpdatesTimer.Interval = Constants.DAY_IN_MS;  // check for updates every 24 hours
                }

                if (UpdateInfo.available)
                {
                    Task.Run(() => GlideClipboard.Tracker().updateBadge());
                }
                if (UpdateInfo.forced)
                {
                    m_log.Debug(StringDecoder.Decode(31021));
                }
                else
                {
                    if (UpdateInfo.available)
                        m_log.Debug(StringDecoder.Decode(31041));
                }
            }
            // Queued on every tick, including when the service is not running, and uses the
            // refreshed UpdateInfo.forced.
            Dispatcher.BeginInvoke(new Action(() => checkForUpdateNotification(UpdateInfo.forced)));
        }

        /// <summary>
        /// MaxHeight is the work area height, which already leaves out the taskbar. The resize edge
        /// follows the taskbar side.
        /// </summary>
        private void resizeWindowPosition()
        {
            // The work area is read again on every call, so display and taskbar changes are picked
            // up.
            workArea = SystemParameters.WorkArea;
            taskBarThickness = 0;
            if (TaskbarInfo.IsShown())
                taskBarThickness = TaskbarInfo.GetThickness();
            m_log.Debug(StringDecoder.Decode(31097) + taskBarThickness);

            MaxHeight = workArea.Height;

            if (TaskbarInfo.ShouldResizeFromTop())
            {
                TopResize = true;
                BottomResize = false;
            }
            else
            {
                TopResize = false;
                BottomResize = true;
            }

            // A maximized window gets the smaller of custom_height and MaxHeight. Example:
            // custom_height 900 and MaxHeight 860 give a Height of 860.
            if (current_window_state == ViewState.Maximized)
            {
                // fixes a bug where the height of the maximized window would be smaller than the Minheight
                Height = (custom_height < (MaxHeight)) ? custom_height : (MaxHeight);
            }
            // The settings view is kept the same height as the clip grid.
            SettingsView.Height = ClipGrid.Height;

        }
        /// <summary>
        /// The mode string is compared in turn against decoded constants, and each match returns
        /// early. A mode that matches none falls through to the default resize and reposition at
        /// the end.
        /// </summary>
        private void OnSystemDisplaySettingsChanged(object sender, EventArgs e)
        {
            m_log.Debug(StringDecoder.Decode(31119) + workArea.Width + StringDecoder.Decode(31146) + workArea.Height);

            string displayMode = checkDisplayMode();
            if (displayMode == StringDecoder.Decode(31144))
            {
                m_log.Debug(StringDecoder.Decode(31139));
                resizeWindowPosition();
                TaskbarInfo.PositionWindow();
                return;
            }

            if (displayMode == StringDecoder.Decode(31179))
            {
                m_log.Debug(StringDecoder.Decode(31169));
                minimizeWindow();
                return;
            }
            if (displayMode == StringDecoder.Decode(31212))
            {
                m_log.Debug(StringDecoder.Decode(31226));
                ShowCanvasMenu();
                return;
            }
            if (displayMode == StringDecoder.Decode(31233))
            {
                m_log.Debug(StringDecoder.Decode(31262));
                minimizeWindow();
                resizeWindowPosition();
                TaskbarInfo.PositionWindow();
                togglePairPhone(true);
                return;
            }
            if (displayMode == StringDecoder.Decode(31268))
            {
                m_log.Debug(StringDecoder.Decode(31295));
                reconnectPCtoDeviceAndShowDisconnected();
                return;
            }

            m_log.Debug(StringDecoder.Decode(31303));

            resizeWindowPosition();
            TaskbarInfo.PositionWindow();
        }
        /// <summary>
        /// The device count arrives as a string. TryParse leaves 0 when parsing fails, so
        /// unparsable text is treated as no devices. Example: "3" shows pairing, while "5" or more
        /// shows nothing.
        /// </summary>
        private async void PairDevice_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            await P_DeviceInfo.getNumDevices();
            string numdevices = P_DeviceInfo.numDevices;
            int.TryParse(numdevices, out int total_devices);

            if (total_devices < 5)
            {
                ShowParingControl();
                m_SettingsViewLoaded = false;
            }
        }

        /// <summary>
        /// The network name is stored in DisconnectButton.Tag for the handler to read back. Cancel
        /// is wired to the exit handler, which MouseButtonEventArgs can reach because it derives
        /// from RoutedEventArgs.
        /// </summary>
        public void ShowPublicNetworkDialog(string networkname)
        {
            var publicNetwork = new DisconnectDialog()
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                TwoButtons = { Visibility = Visibility.Collapsed },
                TitleText = { Text = App.L_Resource.getString(StringDecoder.Decode(32657)) },
                MsgBox = { Text = App.L_Resource.getString(StringDecoder.Decode(31340)) }
            };
            publicNetwork.DisconnectButton.MouseLeftButtonDown += DisconnectButton_MouseLeftButtonDown;
            publicNetwork.CancelButton.MouseLeftButtonDown += ExitButton_OnClick;
            publicNetwork.CancelButton.Text = App.L_Resource.getString(StringDecoder.Decode(31350));
            publicNetwork.DisconnectButton.Tag = networkname;
            publicNetwork.DisconnectButton.Text = App.L_Resource.getString(StringDecoder.Decode(31367));
            publicNetwork.TwoButtons.Visibility = Visibility.Visible;
            publicNetwork.ShowDialog();
        }
        /// <summary>
        /// Only a TextBlock sender is handled. Its Tag gives the network name, that profile is set
        /// to private, and the pairing control polls Wi-Fi again.
        /// </summary>
        private void DisconnectButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBlock tb)
            {
                var name = ((string)tb.Tag);
                m_NetworkListManager.SetNetworkProfileToPrivate(name);
                pairControl.pollWifi(true);
            }

        }

        private void refreshTime(object sender, EventArgs e)
        {
            refreshWindowTitle();
        }
        /// <summary>
        /// Only the Maximized and Minimized states set the tray title. Any other state leaves it
        /// unchanged. The switch runs on a pool thread.
        /// </summary>
        private async Task refreshWindowTitle()
        {
            await Task.Run(() => {
                switch (current_window_state)
                    {
                        case ViewState.Maximized:
                            m_sysTray.WindowTitle = App.L_Resource.getString(StringDecoder.Decode(32657));
                            break;
                        case ViewState.Minimized:
                            m_sysTray.WindowTitle = App.L_Resource.getString(StringDecoder.Decode(32657));
                            break;
                    }
            });
        }

        /// <summary>
        /// The indexes 0 to 2 match the order passed to AddRange. The menu is attached to
        /// m_notifyIcon, so the icon must already exist.
        /// </summary>
        private void setContextMenuLanguage()
        {
            menuOpen.Index = 0;
            menuOpen.Text = App.L_Resource.getString(StringDecoder.Decode(31404));
            menuOpen.Click += MenuOpen_Click;
            menuOpen.Name = StringDecoder.Decode(31412);

            menuSettings.Index = 1;
            menuSettings.Text = App.L_Resource.getString(StringDecoder.Decode(31437));
            menuSettings.Click += MenuSettings_Click;

            menuExit.Index = 2;
            menuExit.Text = App.L_Resource.getString(StringDecoder.Decode(31452));
            menuExit.Click += MenuExit_Click;

            canvasMenu.MenuItems.AddRange(new MenuItem[] { menuOpen, menuSettings, menuExit });
            canvasMenu.Popup += CanvasMenu_Popup;
            m_notifyIcon.ContextMenu = canvasMenu;
        }

        private void CanvasMenu_Popup(object sender, EventArgs e)
        {
            // Open is enabled only while the window is not visible.
            menuOpen.Enabled = Visibility != System.Windows.Visibility.Visible ? true : false;
        }

        private void MenuOpen_Click(object sender, EventArgs e)
        {
            m_log.Debug(StringDecoder.Decode(31465));
            openApp(true);
        }
        private void MenuExit_Click(object sender, EventArgs e) => exitApp(screens.Systray);
        /// <summary>
        /// Settings opened from the tray record Systray as the access source, and restore the
        /// window to Normal before the settings view is toggled.
        /// </summary>
        private void MenuSettings_Click(object sender, EventArgs e)
        {
            SettingsView.access = settings_access.Systray;
            WindowState = WindowState.Normal;
            toggleSettingsVisibility();
        }

        /// <summary>
        /// clearwfh runs on a pool thread. The tray click handler is then queued on the UI
        /// dispatcher with null sender and arguments.
        /// </summary>
        private async void hideCanvasMenu()
        {
            await Task.Run(() => {
                clearwfh();
                System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() => // coming from another thread, so we use the current dispatcher
                    {
                        M_notifyIcon_MouseClick(null, null);
                    }));
            });
        }

        /// <summary>
        /// Reports the click and shows the disk-full control in its confirm state, with the error
        /// control hidden; its Ok clears the clips.
        /// </summary>
        private void clearClip_Click(object sender, RoutedEventArgs e)
        {
            // The settings are logged before the confirm state is shown.
            LogSendSettings();
            diskFullMessage.ClearPrompt.Visibility = Visibility.Collapsed;
            diskFullMessage.ClearConfirm.Visibility = Visibility.Visible;
            diskFullMessage.Visibility = Visibility.Visible;
            errorMessage.Visibility = Visibility.Collapsed;
        }
        #endregion
    }
}
