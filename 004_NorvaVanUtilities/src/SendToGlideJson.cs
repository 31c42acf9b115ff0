/*
 * Holds file paths, serialized by Json.NET under the name filesToAdd.
 */
using Newtonsoft.Json;

namespace NorvaVanUtilities
{
    public class SendToGlideJson
    {

        [JsonProperty]
        public string[] filesToAdd { get; set; }
    }
}
