using NorvaVan.Utilities.Logging;
using NorvaVan.Utilities.Windows;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// Holds only private properties that nothing here reads.
    /// </summary>
    public class deviceInfo
    {
        deviceType DeviceType { get; set; }
        osType OSType { get; set; }
    }
}
