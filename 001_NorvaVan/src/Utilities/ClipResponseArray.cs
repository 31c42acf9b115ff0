/*
 * Response body whose failed array lists one ClipResponse per rejected clip.
 */
using Newtonsoft.Json;

namespace NorvaVan.Utilities
{
    public class ClipResponseArray
    {
        [JsonProperty]
        public ClipResponse[] failed;
    }

}
