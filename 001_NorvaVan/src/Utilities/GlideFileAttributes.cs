using Newtonsoft.Json;

namespace NorvaVan.Utilities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class GlideFileAttributes : Attributes
    {
        public GlideFileAttributes()
        {
            // Every file attribute object starts with this fixed type value.
            type = gv.baz(31620);
        }

        // The key of the size in ToDictionary's result, which is named after the property.
        public const string FILE_SIZE = nameof(size);

        [JsonProperty]
        public string size { set; get; }
        [JsonProperty]
        public string filename { set; get; }
        [JsonProperty]
        public string dtype { set; get; } // directory or file
        [JsonProperty]
        public string fileLocation { set; get; } //Orbit attribute only
    }
}
