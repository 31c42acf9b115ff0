using Newtonsoft.Json;

namespace NorvaVan.Utilities
{
    // for deserializing json responses after posting clips to the server
    public class ClipResponse
    {
        /// <summary>
        /// This maps one per-clip result inside a server response.
        /// </summary>
        [JsonProperty]
        public string clip_id { set; get; }

        [JsonProperty]
        public string http_status { set; get; }

        [JsonProperty]
        public string reason { set; get; }
    }

}
