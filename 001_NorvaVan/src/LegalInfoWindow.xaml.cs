using log4net;
using NorvaVan.Utilities;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace NorvaVan
{
    /// <summary>
    /// The one window that shows the legal pages: the legal information (privacy), the EULA and the
    /// acknowledgements, in Spanish when the UI's language is Spanish and in English otherwise.
    /// </summary>
    public partial class LegalInfoWindow : Window
    {
        private static readonly ILog m_log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static LegalInfoWindow m_instance;

        public enum LegalInfoType
        {
            LEGALINFO,
            EULA,
            ACKNOWLEDGEMENT
        };

        private LegalInfoWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The open legal window, or a new one once it has been closed (a closed window cannot be
        /// shown again), set to the given page.
        /// </summary>
        public static LegalInfoWindow getWindowInstance(LegalInfoType type)
        {
            if (m_instance == null)
            {
                m_instance = new LegalInfoWindow();
                m_instance.Closed += (sender, e) => m_instance = null;
            }
            m_instance.showPage(type);
            return m_instance;
        }

        private void showPage(LegalInfoType type)
        {
            bool spanish = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "es";
            legal_action read;
            switch (type)
            {
                case LegalInfoType.EULA:
                    LegalText.Text = spanish ? Properties.Resources.ES_EULA : Properties.Resources.EN_EULA;
                    read = legal_action.EULARead;
                    break;
                case LegalInfoType.ACKNOWLEDGEMENT:
                    LegalText.Text = spanish ? Properties.Resources.ES_Acknowledgement : Properties.Resources.EN_Acknowledgement;
                    read = legal_action.AcknowledgementsRead;
                    break;
                case LegalInfoType.LEGALINFO:
                default:
                    LegalText.Text = spanish ? Properties.Resources.ES_LegalInfo : Properties.Resources.EN_LegalInfo;
                    read = legal_action.PrivacyRead;
                    break;
            }
            m_log.Debug("Legal page shown: " + type);
            // Reported off the UI thread, like the other views' reports.
            Task.Run(() => GlideClipboard.Tracker().sendLegalRead(read));
        }
    }
}
