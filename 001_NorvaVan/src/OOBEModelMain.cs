using System.Net.NetworkInformation;

namespace NorvaVan
{
    /// <summary>
    /// The welcome window's view model: it closes the window (CloseWindow) and tells whether the
    /// machine has no network, which shows the no-internet spinner.
    /// </summary>
    internal class OOBEModelMain : CloseableViewModel
    {
        private bool m_NoInternet;

        public OOBEModelMain()
        {
            m_NoInternet = !NetworkInterface.GetIsNetworkAvailable();
            NetworkChange.NetworkAvailabilityChanged += (sender, e) => NoInternet = !e.IsAvailable;
        }

        public bool NoInternet
        {
            get { return m_NoInternet; }
            set
            {
                m_NoInternet = value;
                RaisePropertyChanged("NoInternet");
            }
        }
    }
}
