using System.Windows;
using System.Windows.Media;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// A device as the board shows it: this PC (DeviceManager.getGlide) or a paired phone.
    /// </summary>
    public class Device
    {
        public string name { get; set; }
        public string id { get; set; }
        public ImageSource icon { get; set; }
        public string type { get; set; }
        /// <summary>
        /// How many clips came from the device since its badge was last seen.
        /// </summary>
        public int badge { get; set; }
        public string description { get; set; }
        public string message { get; set; }
        public bool isSource { get; set; }
        public Visibility showSourceInterface { get; set; }
        public LocalDeviceConnection deviceConnection { get; set; }
    }

    /// <summary>
    /// The connection of this PC's own entry: clips reach it through the board itself, so it
    /// carries nothing.
    /// </summary>
    public class LocalDeviceConnection
    {
    }
}
