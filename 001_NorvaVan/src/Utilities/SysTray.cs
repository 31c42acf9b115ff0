using NorvaVan.Properties;
using System.Windows.Forms;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// The board's tray icon: its picture and its hover text, which names the window title, the
    /// number of clips on the board and, when an update waits, says so.
    /// </summary>
    public class SysTray
    {
        private readonly NotifyIcon m_notifyIcon;
        private readonly bool m_updatesAvailable;
        private string m_windowTitle = AssemblyInfoUtil.Product;
        private int m_numberOfClips;

        public SysTray(NotifyIcon notifyIcon, bool updatesAvailable)
        {
            m_notifyIcon = notifyIcon;
            m_updatesAvailable = updatesAvailable;
            SetIcon(0);
            m_notifyIcon.Visible = true;
        }

        public string WindowTitle
        {
            get { return m_windowTitle; }
            set
            {
                m_windowTitle = value;
                refreshText();
            }
        }

        public void SetIcon(int numberOfClips)
        {
            m_numberOfClips = numberOfClips;
            m_notifyIcon.Icon = Resources.glide;
            refreshText();
        }

        private void refreshText()
        {
            string text = string.Format(App.L_Resource.getString("SYSTRAY_CLIPS"), m_windowTitle, m_numberOfClips);
            if (m_updatesAvailable)
            {
                text = string.Format(App.L_Resource.getString("SYSTRAY_UPDATE"), text);
            }
            m_notifyIcon.Text = text;
        }
    }
}
