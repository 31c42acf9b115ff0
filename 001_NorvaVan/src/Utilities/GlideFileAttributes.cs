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
