/*
 * A plain property bag for a web link: its address, page metadata such as title, site name, type
 * and description, a preview image and favicon as WPF bitmaps, a clip id and a loaded flag.
 */
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media.Imaging;
using HtmlAgilityPack;
using NorvaVanUtilities;
using System.Net.Cache;

namespace NorvaVan.Utilities
{
    public class UrlInfo
    {
        public string url { get; set; }
        public BitmapImage image { get; set; }
        public string title { get; set; }
        public string site_name { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public string clip_id { get; set; }
        public BitmapImage favIcon { get; set; }
        public bool loaded { get; set; }
    }
}
