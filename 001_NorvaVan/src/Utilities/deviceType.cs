/*
 * Device kinds, numbered from glide at 0 to clipboard at 6.
 */
namespace NorvaVan.Utilities
{
    public enum deviceType { glide, pc, phone, tablet, tv, chrome, clipboard};
}
