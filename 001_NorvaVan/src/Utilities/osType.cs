/*
 * Three platforms: android is 0, ios 1, windows 2.
 */
namespace NorvaVan.Utilities
{
    public enum osType { android, ios, windows }
}
