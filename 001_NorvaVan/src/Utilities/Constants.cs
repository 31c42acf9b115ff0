/*
 * Holds the app's shared values: text and count limits, server endpoints, device and clip type
 * strings, millisecond time units, and folder paths. The paths are built from the per-user and
 * all-users application data folders, the Program Files folder, and the assembly's company, title
 * and product names. The path helpers nest, so the thumbnail folder sits inside the sandbox
 * folder. The is*Type checks match a file extension against fixed lists, leading dot included,
 * comparing exactly and case-sensitively, so ".DOCX" is not a Word type.
 */
using System;
using System.Linq;

using System.Diagnostics;
using System.IO;

namespace NorvaVan.Utilities
{
    public static class Constants
    {
        public const int MAX_TEXT_LIMIT = 2800;

        public static string SANDBOX_NAME = "Sandbox";
        public static string THUMBNAIL_NAME = "Thumbnails";

        public static string OUT_OF_SPACE = "Out of Space";
        public static string CANNOT_RETRIEVE_FILESIZE = "Cannot retrieve filesize";


        // Actual server
        public static string PAIR_POST_URL = "https://sync.example/api/1/devices/pair";
        public static string DEVICES_POST_URL = "https://sync.example/api/1/devices";
        public static string CLIP_POST_URL = "https://sync.example/api/1/clip";
        public static string INFO_URL = "https://sync.example/api/1";

        // Device types in pair calls: this PC, and the pairing slot it opens for a phone
        public static string MY_DEVICE_TYPE = "hpc";
        public static string PAIR_DEVICE_TYPE = "hpc_pair";


        // File max size
        public static double MAX_FILE_SIZE_DEFAULT = 30.0; 

        /// <summary>
        /// These are static fields, not const, so they are set in the order written. SEC_IN_MS must
        /// stay above the lines that use it, or those lines would read 0. Worked: MIN_IN_MS =
        /// 60,000, HOUR_IN_MS = 3,600,000, DAY_IN_MS = 86,400,000.
        /// </summary>
        public static double SEC_IN_MS = 1000d;
        public static double MIN_IN_MS = SEC_IN_MS * 60;
        public static double HOUR_IN_MS = MIN_IN_MS * 60;
        public static double DAY_IN_MS = HOUR_IN_MS * 24;

        // How long after a first-use update analysis the board opens itself
        public static double DASHBOARD_OPEN_TIME_MS = SEC_IN_MS * 5;

        public static int MAX_DEVICE_LIMIT = 6;
        public static double IDLE_TIME_OUT_SECONDS = 300.0; // 5 minutes

        // A dropped file's clip type: the type a file clip carries, as GlideFileAttributes sets it
        // and OnClipReceived compares it.
        public static string CLIP_TYPE_DRAG = gv.baz(31620);

        // The dtype values WebUtil.GetDType gives audio and video files.
        public static string DEVICE_TYPE_MUSIC = "music";
        public static string DEVICE_TYPE_VIDEO = "video";

        #region Types

        /// <summary>
        /// Extension lists for the is*Type checks below; every entry is lower case and includes the
        /// leading dot.
        /// </summary>
        static string[] WordTypes = new string[] { ".doc", ".docx", ".dotx",
                                          ".dotm", ".docm", ".docb", ".dot", ".odt", ".docm"};
        static string[] ExcelTypes = new string[] { ".xls", ".xlt",
                                        ".xlsm", ".xltx", ".xltm", ".xlsx", ".xlsb" };
        static string[] PptTypes = new string[] { ".ppt", ".pot", ".pps",
                                         ".pptm", ".potm", ".ppsm", ".pptx", ".potx", ".ppsx" };
        static string[] TextTypes = new string[] { ".txt", ".text" };
        static string[] PdfTypes = new string[] { ".pdf" };

        public static string GLIDE_NAME()
        {
            return AssemblyInfoUtil.Product;
        }


        /// <summary>
        /// Path.Combine skips the empty middle segment, so the result is the Program Files folder
        /// joined with the product name.
        /// </summary>
        public static string GetHPCCurrentWorkingDirectory()
        {
            // Program Files Location
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "", AssemblyInfoUtil.Product);
        }

        // Glide Sandbox
        public static string GetSandboxDirectory()
        {
            // Gives <local app data>\<company>\<title>\Sandbox; only the path string is built, no
            // folder is created here.
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AssemblyInfoUtil.Company),
                AssemblyInfoUtil.Title , SANDBOX_NAME);
        }

        // Glide Thumbnail
        public static string GetThumbnailDirectory()
        {
            return Path.Combine(GetSandboxDirectory(), THUMBNAIL_NAME);
        }

        /// <returns>"<CurrentWorkingDirectory>/<ProcessName>.exe"</returns>
        public static string GetGlideBarPath()
        {
            // The path is joined by hand with a backslash. The file name comes from the running
            // process, so this names the current executable inside the Program Files folder
            // whatever folder it was started from, and the file's existence is not checked.
            return GetHPCCurrentWorkingDirectory() + @"\" + Process.GetCurrentProcess().ProcessName + ".exe";
        }


        // All Users App Data Folder
        public static string GetSuiteAppDataFolder()
        {
            // As above, empty segments are dropped, giving <common app data>\<company>\<product>.
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "", AssemblyInfoUtil.Company),
                "", AssemblyInfoUtil.Product);
        }

        /// <summary>
        /// Enumerable.Contains uses the default string comparer, which is exact and case-sensitive;
        /// a null or empty argument returns false.
        /// </summary>
        public static bool isWordType(string ctype)
        {
            return WordTypes.Contains(ctype);
        }

        public static bool isExcelType(string ctype)
        {
            return ExcelTypes.Contains(ctype);
        }

        public static bool isPptType(string ctype)
        {
            return PptTypes.Contains(ctype);
        }

        public static bool isTextType(string ctype)
        {
            return TextTypes.Contains(ctype);
        }

        public static bool isPdfType(string ctype)
        {
            return PdfTypes.Contains(ctype);
        }

        #endregion
    }
}
