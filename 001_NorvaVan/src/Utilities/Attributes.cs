/*
 * Base type for clip attribute sets: only properties marked JsonProperty reach JSON, and
 * ToDictionary flattens properties into name-to-text pairs for other callers.
 */
using NorvaVan.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;


namespace NorvaVan.Utilities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Attributes
    {
        [JsonProperty]
        public string type { set; get; }

        public Dictionary<string, string> ToDictionary()
        {
            // GetType reads the runtime type, so a subclass instance also yields its own public
            // properties; null values are skipped and the rest are stored by ToString.
            var properties = this.GetType().GetProperties();

            var result = new Dictionary<string, string>();
            foreach (var property in properties)
            {
                var val = property.GetValue(this, null);
                if (val != null)
                {
                    result.Add(property.Name, val.ToString());
                }
            }
            return result;
        }
    }

}
