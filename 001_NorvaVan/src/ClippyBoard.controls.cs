using CustomWindowLib;
using NorvaVan.Utilities;
using System;
using System.Diagnostics;

namespace NorvaVan
{
    public partial class ClippyBoard : CustomWindow, IGeoMappingStore
    {
        /// <summary>
        /// Starts the tips of the given moment: Congrats runs the first set of tooltips.
        /// </summary>
        private void ShowTip(GlideTip.tip tip)
        {
            switch (tip)
            {
                case GlideTip.tip.Congrats:
                    m_GlideToolTipManager.startFirstSet(true);
                    break;
            }
        }

        /// <summary>
        /// The busy spinner over the clip area runs while the app settings are refreshing.
        /// </summary>
        private void ShowProgressBar(object sender, status_appsettings status)
        {
            m_log.Debug("App settings state : " + status);
            ClippingGridWrapper.Show(status == status_appsettings.REFRESHING);
        }

        /// <summary>
        /// Opens the product's help page through the redirector in the default browser; a failure,
        /// such as no browser being registered, is logged.
        /// </summary>
        private void OpenGlidePage(object sender)
        {
            try
            {
                Process.Start("https://" + RedirectorHelper.getRedirectUrl(RedirectorHelper.glide_endpoints.help));
            }
            catch (Exception ex)
            {
                m_log.Debug("Failed to open the help page : " + ex.Message);
            }
        }
    }
}
