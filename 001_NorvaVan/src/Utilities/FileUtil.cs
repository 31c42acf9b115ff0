using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;


namespace NorvaVan.Utilities
{
    public class FileUtil
    {

        //get sandbox path for file with clip id
        public static string getSandboxPath(string clipId, string fileName)
        {
            // The sandbox file is named after the clip id and keeps the original extension;
            // example: clip "abc" and "x.PDF" give "abc.PDF".
            string sandboxFileName = clipId + Path.GetExtension(fileName);
            return Path.Combine(Constants.GetSandboxDirectory(), sandboxFileName);
        }
        //get downloads directory path
        public static string getDownloadPath()
        {
            return Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "Downloads");
        }
        //get downloads folder path for given file
        public static string getDownloadPath(string fileName)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "Downloads", fileName);
        }
        //gets image bitmap
        public static BitmapImage getImage(string path)
        {
            string[] extensions = { ".jpg", ".png", ".gif", ".bmp" };
            BitmapImage image = null;
            var FileExtension = System.IO.Path.GetExtension(path);
            // The extension check ignores case; other types return null rather than throwing.
            if (extensions.Contains(FileExtension.ToLower()))
            {
                image = new BitmapImage(new Uri(path));
                // Freezing lets the image be used from threads other than the one that created it.
                image.Freeze();
            }
            return image;
        }

        /// <summary>
        /// returns UNC path for machine path
        /// </summary>
        /// <param name="originalPath">The specified file or directory.</param>
        /// <returns>
        /// If successful, returns UNC path for machine path otherwise returns original path
        /// </returns>
        public static string GetUNCPath(string originalPath)
        {
            StringBuilder sb = new StringBuilder(512);
            // The capacity in characters goes into the call as the buffer length, and the call may
            // update it.
            var size = sb.Capacity;

            // look for the {LETTER}: combination ...
            if (originalPath.Length > 2 && originalPath[1] == ':')
            {
                // don't use char.IsLetter here - as that can be misleading
                // the only valid drive letters are a-z && A-Z.
                var c = originalPath[0];
                if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z')
                {
                    // A return of 0 means the drive is mapped; sb then holds the share, for
                    // example "\\server\share".
                    if (WNetGetConnection(originalPath.Substring(0, 2), sb, ref size) == 0)
                    {
                        var di = new DirectoryInfo(originalPath);
                        // The drive root is removed so only the relative part is joined to the
                        // share; example: "Z:\a\b.txt" gives "a\b.txt".
                        var path = Path.GetFullPath(originalPath)
                            .Substring(Path.GetPathRoot(originalPath).Length);
                        return Path.Combine(sb.ToString().TrimEnd(), path);
                    }
                }
            }

            return originalPath;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection(
            [MarshalAs(UnmanagedType.LPTStr)] string localName,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName,
            ref int length);

     
    }

}
