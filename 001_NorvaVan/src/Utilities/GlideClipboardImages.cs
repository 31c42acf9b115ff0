using System;
using System.Windows.Media.Imaging;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// One instance holds one decoded copy of each icon; separate instances load their own copies.
    /// </summary>
    public class GlideClipboardImages
    {
        /// <summary>
        /// These are pack URIs into the NorvaVan assembly resources, so each file must be built as a
        /// Resource in that project or loading fails.
        /// </summary>
        public BitmapImage m_pdfImage = new BitmapImage(new Uri(@"/NorvaVan;component/Resources/glyph-file-pdf.png", UriKind.RelativeOrAbsolute));
        public BitmapImage m_wordImage = new BitmapImage(new Uri(@"/NorvaVan;component/Resources/glyph-file-word.png", UriKind.RelativeOrAbsolute));
        public BitmapImage m_excelImage = new BitmapImage(new Uri(@"/NorvaVan;component/Resources/glyph-file-excel.png", UriKind.RelativeOrAbsolute));
        public BitmapImage m_pptImage = new BitmapImage(new Uri(@"/NorvaVan;component/Resources/glyph-file-ppt.png", UriKind.RelativeOrAbsolute));
        public BitmapImage m_unknownImage = new BitmapImage(new Uri(@"/NorvaVan;component/Resources/1472880590_unknown.png", UriKind.RelativeOrAbsolute));
    }
}
