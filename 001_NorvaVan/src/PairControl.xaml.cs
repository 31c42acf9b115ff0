using System;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for PairControl.xaml: the PIN screen. The PIN shows while this PC is on a
    /// network, and a connect notice while it is not.
    /// </summary>
    public partial class PairControl : UserControl
    {
        private readonly DispatcherTimer m_wifiTimer = new DispatcherTimer();

        public PairControl()
        {
            InitializeComponent();
            m_wifiTimer.Interval = TimeSpan.FromSeconds(2);
            m_wifiTimer.Tick += WifiTimer_Tick;
        }

        /// <summary>
        /// true checks the network now and then every 2 seconds until this PC is on one; false
        /// stops the checks.
        /// </summary>
        public void pollWifi(bool poll)
        {
            if (poll)
            {
                checkWifi();
                return;
            }
            m_wifiTimer.Stop();
        }

        private void WifiTimer_Tick(object sender, EventArgs e)
        {
            checkWifi();
        }

        private void checkWifi()
        {
            bool connected = NetworkInterface.GetIsNetworkAvailable();
            Pin.Visibility = connected ? Visibility.Visible : Visibility.Collapsed;
            NoWifi.Visibility = connected ? Visibility.Collapsed : Visibility.Visible;
            if (connected)
            {
                m_wifiTimer.Stop();
            }
            else
            {
                m_wifiTimer.Start();
            }
        }
    }
}
