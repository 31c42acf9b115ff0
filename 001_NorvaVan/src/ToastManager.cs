using NorvaVan.Utilities;
using log4net;
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;

using System.Windows;
using System.Windows.Media;

namespace NorvaVan
{
    /// <summary>
    /// Manager for toast instance.
    /// Create, Popup, and Close.
    /// </summary>
    public class ToastManager
    {
        /// <summary>
        /// The logger is named through Reflector.BuildClassString using the class name.
        /// </summary>
        private static ILog m_log = LogManager.GetLogger(Reflector.BuildClassString("ToastManager"));

        /// <summary>
        /// Semaphore to ensure thread-safety accessing the queue
        /// </summary>
        private SemaphoreSlim m_lock = new SemaphoreSlim(1);

        /// <summary>
        /// Variable to tell if a toast window is showing
        /// </summary>
        private bool m_showing;

        /// <summary>
        /// Queue to hold all the toast objects to display
        /// </summary>
        private Queue m_Notification;

        /// <summary>
        /// Singleton instance
        /// </summary>
        private static ToastManager m_Instance;

        /// <summary>
        /// Private constructor for singleton
        /// </summary>
        private ToastManager() 
        {
            //
            // Initialize members
            // Queue does not have to be fixed and it will grow over time.
            //
            m_Notification = Queue.Synchronized(new Queue());
        }

        /// <summary>
        /// Singleton instance get accessor
        /// </summary>
        /// <returns></returns>
        public static ToastManager GetToastManagerInstance()
        {
            // The lazy creation is not locked, so the first call should come from the UI thread.
            if (m_Instance == null)
            {
                m_Instance = new ToastManager();
            }

            m_log.Debug("GetToastManagerInstance");

            return m_Instance;
        }


        /// <summary>
        /// Function to create a toast with image and text initialized
        /// </summary>
        /// <param name="message">Main message of the toast</param>
        /// <param name="title">Title of the toast</param>
        /// <param name="image">Path to an image to display in the toast</param>
        /// <param name="eventhandler">Event handler to call when the toast is clicked</param>
        public async void ShowImageAndTextToast(string message, string title, string image, EventHandler eventhandler)
        {
            // Builds the window on the calling thread, so this must run on the UI thread.
            m_log.Debug("ShowTextToast with title=" + title);
            //
            // Create the notification window
            //
            ToastNotficationWindow window = new ToastNotficationWindow();
            window.Title.Text = title;
            window.Body.Text = message;

            if (string.IsNullOrEmpty(message))
            {
                window.Body.Visibility = Visibility.Hidden;
            }

            //
            // Set the image of the notification window
            //
            if (!string.IsNullOrEmpty(image))
            {
                CancellationTokenSource source = new CancellationTokenSource();
                System.Windows.Controls.Image img = window.ToastImage;
                // ConfigureAwait(true) resumes on the UI thread, which is needed because the
                // window's controls are touched next.
                ImageSource thumbnail = await ThumbnailUtil.getThumbnail(image, source.Token).ConfigureAwait(true);
                img.Source = thumbnail;
                img = null;
            }
       
            // Checked after the optional load, so the image slot stays collapsed when no path was
            // given or no thumbnail came back.
            if (window.ToastImage.Source != null)
            {
                window.ToastImage.Visibility = Visibility.Visible;
            }

            //
            // Set the event handling routine
            //
            window.m_clickhandler += eventhandler;
            // The close callback drives the queue: when a toast finishes closing, the next waiting
            // one is shown.
            window.m_closeCallback += ToastManager_ToastCallback;

            //
            // Push the toast into the notification queue
            //
            m_Notification.Enqueue(window);

            //
            // Pop and show if possible
            //
            await Pop().ConfigureAwait(true);
        }

        /// <summary>
        /// Callback registered with toast windows to call on close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ToastManager_ToastCallback(object sender, EventArgs e)
        {
            // Clears the flag before Pop so the next queued toast can be shown.
            m_showing = false;

            //
            // Check the queue to see if there is any waiting toast pending to be shown
            //
            await Pop().ConfigureAwait(true);
        }

        /// <summary>
        /// Function to pop from the notification queue and call show
        /// </summary>
        /// <returns></returns>
        private async Task Pop()
        {
            //
            // Lock access to the notification queue
            //
            await m_lock.WaitAsync().ConfigureAwait(true);
            // Pop shows at most one toast per call. Toasts that arrive while one is showing wait
            // until its close callback calls Pop again.
            try
            {
                // The count itself is not included in this message.
                m_log.Debug("m_Notification.Count=");

                //
                // If a toast window is not showing and there are still toast pending to be shown
                //
                if (!m_showing && m_Notification.Count > 0)
                {
                    //
                    // Retrieve the toast window and remove it from the queue
                    //
                    ToastNotficationWindow window = (m_Notification.Dequeue() as ToastNotficationWindow);

                    //
                    // Show the toast to the user
                    //
                    window.Show();

                    // Set while still holding the lock, so a concurrent Pop cannot show a second
                    // toast.
                    m_showing = true;
                }
            }
            finally
            {
                //
                // release the thread binding
                //
                m_lock.Release();
            }
        }

        /// <summary>
        /// Function to create a toast with only text initialized
        /// </summary>
        /// <param name="message">Main message of the toast</param>
        /// <param name="title">Title of the toast</param>
        /// <param name="eventhandler">Event handler to call when the toast is clicked</param>
        public void ShowTextToast(string message, string title, EventHandler eventhandler)
        {
            // An empty image path skips thumbnail loading, so the image slot stays collapsed.
            ShowImageAndTextToast(message, title, string.Empty, eventhandler);
        }
    }
}
