/*
 * A self-closing toast window. A five-second timer and mouse clicks both lead to one fade-out
 * storyboard, after which the window closes and raises m_closeCallback so its owner can show the
 * next toast. On load it places itself in the bottom-right corner of the desktop work area.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for ToastNotficationWindow.xaml
    /// </summary>
    public partial class ToastNotficationWindow : Window
    {
        public event EventHandler m_clickhandler;
        public event EventHandler m_closeCallback;
        private bool m_closing = false;

        public ToastNotficationWindow()
        {
            InitializeComponent();

            Rect workAreaRect = SystemParameters.WorkArea;

            // The timer starts in the constructor, so the five seconds run from construction,
            // including any time before Show is called.
            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += new EventHandler(Dt_Tick);
            dt.Interval = TimeSpan.FromSeconds(5);
            dt.Start();
        }

        private void Dt_Tick(object sender, EventArgs e)
        {
            CloseWithAnimation();
            // Stopping the timer after its first tick keeps it from firing again every five
            // seconds.
            DispatcherTimer d = sender as DispatcherTimer;
            if (d != null)
                d.Stop();
        }

        private void CloseWithAnimation()
        {
            Storyboard storyboard = FindResource("CloseAnimation") as Storyboard;
            // Only the first close (a click or the timer) runs the fade, Close and the callback.
            if (storyboard != null && !m_closing)
            {
                m_closing = true;
                storyboard.Completed += (s, a) =>
                {
                    // Close the window after the close animation ends
                    base.Close();

                    // notify the manager that the window has closed
                    if (m_closeCallback != null)
                    {
                        // The callback receives the storyboard's Completed sender, not the window.
                        m_closeCallback(s, new EventArgs());
                    }
                };

                storyboard.Begin(this);
            }
        }

        private void ToastWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Rect workAreaRect = SystemParameters.WorkArea;
            // With a 1920-wide work area and a 300-wide window, Left is 1610, leaving a 10-unit
            // margin; Top is worked out the same way from the bottom edge.
            Left = workAreaRect.Right - Width - 10;
            Top = workAreaRect.Bottom - Height - 10;
        }

        private void ToastWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_clickhandler != null)
            {
                // The click handler runs before the fade starts, and it runs on every click, even
                // after closing has begun.
                m_clickhandler(sender, e);
            }

            CloseWithAnimation();
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops it from bubbling on to ancestor handlers, so this
            // click only closes the toast.
            e.Handled = true;
            CloseWithAnimation();
        }
    }
}
