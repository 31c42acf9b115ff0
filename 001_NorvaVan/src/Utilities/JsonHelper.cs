using Newtonsoft.Json;

namespace NorvaVan.Utilities
{
    public static class JsonHelper
    {
        /// <summary>
        /// The JSON text of obj; classes marked OptIn give only their JsonProperty members.
        /// </summary>
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
