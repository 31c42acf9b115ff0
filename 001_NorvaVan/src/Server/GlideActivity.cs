using Newtonsoft.Json;

namespace NorvaVan.Server
{
    /// <summary>
    /// One message on the program's pipe. The local service sends its activity: type names the kind
    /// (one of the kinds below or a ServerEvent code) and featureJSON carries that kind's own JSON.
    /// The explorer's "send to" (NorvaVanNetworkConfig explorer FILE..., SendToGlideJson) comes over
    /// the same pipe holding only filesToAdd.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GlideActivity
    {
        // Activity kinds besides the ServerEvent codes; 0, a missing type, is no kind.
        public const int CLIP_RECEIVED = 1;
        public const int CANVAS_SYNC = 2;
        public const int PAIR_REQUEST = 3;
        public const int INITIALIZE_SERVICE_SERVERS = 4;

        [JsonProperty]
        public int type { get; set; }

        [JsonProperty]
        public string featureJSON { get; set; }

        [JsonProperty]
        public string[] filesToAdd { get; set; }
    }
}
