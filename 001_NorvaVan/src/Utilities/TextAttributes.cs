/*
 * Attributes for a text clip: the constructor stores the text as data and the attribute type's
 * enum name as type.
 */
using Newtonsoft.Json;


namespace NorvaVan.Utilities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TextAttributes : Attributes
    {
        public TextAttributes(string text, NorvaVanUtilities.util.AttributeType aType)
        {
            type = aType.ToString();
            data = text;
        }

        [JsonProperty]
        public string data { set; get; }
    }
}
