/*
 * Six lowercase names, from country at 0 to hardwaretype at 5.
 */
namespace NorvaVan.Utilities
{
    public enum registry_keys_hpsp
    {
        country, language, release, productname, segment, hardwaretype
    }

}
