using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// The number of devices the server lists as paired with this PC.
    /// </summary>
    public static class P_DeviceInfo
    {
        /// <summary>
        /// The count from the last getNumDevices, as text; null when the list could not be read.
        /// </summary>
        public static string numDevices { get; private set; }

        public static async Task getNumDevices()
        {
            List<PairedInfo> devices = await GlideClipboard.getDevices();
            numDevices = devices?.Count.ToString();
        }
    }
}
