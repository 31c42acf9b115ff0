
/*
 * Holds a device's type and operating system type in two private auto-properties.
 */
namespace NorvaVan.Utilities
{
    public class deviceInfo
    {
        deviceType DeviceType { get; set; }
        osType OSType { get; set; }
    }
}
