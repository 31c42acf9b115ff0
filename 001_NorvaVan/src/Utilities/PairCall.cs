using System;
using Newtonsoft.Json;
using NorvaVan.Properties;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// The kind of pair call sent to the service: Put registers this PC (or opens pair mode), Post
    /// finishes a registration.
    /// </summary>
    public enum PairCall
    {
        Put,
        Post
    }

    /// <summary>
    /// A pair call's request and the service's answer to it.
    /// </summary>
    public class PairCallResult
    {
        public PairInfo requestObj { get; set; }
        public string resultObj { get; set; }

        /// <summary>
        /// Takes this PC's device id and pairing code from the answer into the settings, unsaved.
        /// False, with nothing changed, when the answer gives neither.
        /// </summary>
        internal bool TakeAnswer(Settings settings)
        {
            PairResponse response;
            PairCode pairCode;
            try
            {
                response = JsonConvert.DeserializeObject<PairResponse>(resultObj ?? "");
                pairCode = JsonConvert.DeserializeObject<PairCode>(resultObj ?? "");
            }
            catch (JsonException)
            {
                return false;
            }
            bool hasDeviceId = response != null && !String.IsNullOrEmpty(response.device_id);
            bool hasCode = pairCode != null && !String.IsNullOrEmpty(pairCode.code);
            if (hasDeviceId)
            {
                settings.DeviceID = response.device_id;
            }
            if (hasCode)
            {
                settings.PairCode = pairCode.code;
            }
            return hasDeviceId || hasCode;
        }
    }
}
