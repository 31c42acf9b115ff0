using Newtonsoft.Json;

namespace NorvaVanUtilities
{
    /// <summary>
    /// The outcome of a canvas sync, the featureJSON of the service's canvas-sync activity.
    /// </summary>
    public class ClipTransferInfoJson
    {
        [JsonProperty]
        public bool success { get; set; }

        [JsonProperty]
        public string failureReason { get; set; }

        /// <summary>
        /// Milliseconds the transfer took.
        /// </summary>
        [JsonProperty]
        public long transferTime { get; set; }
    }
}
