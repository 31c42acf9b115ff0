/*
 * Extends the file attributes with a duration, which is serialized and included in ToDictionary.
 */
using NorvaVanUtilities.util;
using Newtonsoft.Json;

namespace NorvaVan.Utilities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayableAttributes : GlideFileAttributes
    {
        [JsonProperty]
        public string duration { set; get; } // ex:"0:34"

    }
}
