using log4net;
using NorvaVan.Properties;
using NorvaVan.Utilities;

namespace NorvaVan.Views
{
    /// <summary>
    /// The review the board makes of itself once it has loaded: one log entry with the program's
    /// version and the state it started in, for the logs that LogUploader sends.
    /// </summary>
    public static class Review
    {
        private static readonly ILog m_log = LogManager.GetLogger(typeof(Review));

        public static void reivewApplication()
        {
            Settings settings = App.GetSettings();
            m_log.Info(string.Format("Review: {0} {1}, started from {2}, first use complete: {3}, paired devices: {4}, window state: {5}",
                AssemblyInfoUtil.Product, AssemblyInfoUtil.Version, App.L_Resource.getTouchPoint(),
                settings.FirstUseComplete, settings.Devices.Count, settings.WindowState));
        }
    }
}
