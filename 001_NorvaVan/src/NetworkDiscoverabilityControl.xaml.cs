using log4net;
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorvaVanUtilities;
using NorvaVan.Utilities;

namespace NorvaVan
{
    /// <summary>
    /// Interaction logic for NetworkDiscoverabilityControl.xaml
    /// </summary>
    public partial class NetworkDiscoverabilityControl : UserControl  
    {
       
        NetworkListManagerWrapper m_NetowrkListManager;
        string networkName;
        

        public NetworkDiscoverabilityControl()
        {
            InitializeComponent();
            m_NetowrkListManager = new NetworkListManagerWrapper();
            
            //listen for change in network address availability
            NetworkChange.NetworkAddressChanged += new NetworkAddressChangedEventHandler(AddressChangedCallback);
        }

        private async void AddressChangedCallback(object sender, EventArgs e)
        {
            // The handler is raised off the UI thread. The check runs on a pool thread, and all
            // visibility changes go through the Dispatcher.
            Task.Run(() => VerifyNetworkIsNotPublic());
        }

        private void ClosePopup(object sender, MouseButtonEventArgs e)
        {
            Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Loaded event that verifies if the network is public
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void NetworkDiscoverabilityControl_Loaded(object sender, RoutedEventArgs e)
        {
            await VerifyNetworkIsNotPublic();
        }

        private static readonly ILog m_log = LogManager.GetLogger
            (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Click event that toggles network discoverability from the NetworkDiscoverabilityControl
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnEnableNetworkDiscoverability_Click(object sender, RoutedEventArgs e)
        {
            string quote = "\"";
            // The network name is wrapped in quotes and any embedded quotes are doubled, so it
            // reaches the tool as one argument. CR/LF are stripped first. For example, My "Home"
            // becomes "My ""Home""". A null name before the first check gives "".
            string Parameters = quote + (networkName ?? string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\"", "\"\"") + quote;
            // The popup is hidden only when the process start reports success.
            if (await ProcessUtil.StartProcessFromCurrentWorkingDir(NorvaVanNetworkConfig.Util.GetExecutableName(), Parameters, true))
            {
                this.Visibility = System.Windows.Visibility.Hidden;
            }
          
        }

        /// <summary>
        /// Click event that redirects the user to the help page
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLearnMoreNetworkDiscoverability_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Failures to open the browser are only logged at Debug level.
                System.Diagnostics.Process.Start("https://" + RedirectorHelper.getRedirectUrl(RedirectorHelper.glide_endpoints.help)); 
            }
            catch (Exception ex)
            {
                m_log.Debug("NetworkDiscoverabilityControl- Error navigating to Orbit Help Board: " + ex.Message);
            }            
            
        }

        /// <summary>
        /// Checks the network profile type and toggles the NetworkDiscoverabilityControl visibility
        /// </summary>
        /// <returns>Task</returns>
        public async Task VerifyNetworkIsNotPublic()
        {
            // The name lookup runs on a pool thread, which keeps the UI thread free when this is
            // called from Loaded.
            var test = await Task.Run(() =>Orbit6_UI.getConnectedNetworkName()); //get the network name

            networkName = test;
            if (m_NetowrkListManager.IsNetworkTypePublic(networkName))
            {
                await this.Dispatcher.BeginInvoke
                    (System.Windows.Threading.DispatcherPriority.Normal, new Action(() => this.Visibility = System.Windows.Visibility.Visible)); //if network is public toggle visiblity
            }
            else
            {
                // This method may run off the UI thread, so Visibility is read through the
                // Dispatcher. A hide is queued only when the control is currently Visible.
                if (this.Dispatcher.Invoke(() => this.Visibility) == System.Windows.Visibility.Visible)
                {
                    await this.Dispatcher.BeginInvoke
                    (System.Windows.Threading.DispatcherPriority.Normal, new Action(() => this.Visibility = System.Windows.Visibility.Hidden));
                }
            }
        }
    }
}
