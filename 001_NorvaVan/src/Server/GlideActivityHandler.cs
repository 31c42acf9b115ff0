using NorvaVanUtilities;
using Newtonsoft.Json;

namespace NorvaVan.Server
{
    public static class GlideActivityHandler
    {
        /// <summary>
        /// A null input returns null instead of reaching the deserializer.
        /// </summary>
        public static GlideActivity parseGlideActivityJson(string json)
        {
            if (json == null)
            {
                return null;
            }
            return JsonConvert.DeserializeObject<GlideActivity>(json);
        }
    }
}
