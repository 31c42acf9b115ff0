/*
 * Describes the update manifest and gathers update helpers. UpdatesJson and UpdateJson are
 * Newtonsoft.Json contracts, and OptIn serialization means only members marked [JsonProperty] are
 * read or written. getUpdateUrl builds the manifest address from the app settings, getUpdateInfo
 * downloads and deserializes it through WebUtil, and isUpdateAvailable turns the result into an
 * updateInfo value. Two process helpers launch an executable through the shell and look for
 * running processes by a fragment of their name.
 */
using NorvaVan.Utilities;
using NorvaVanUtilities;
using System;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using log4net;

namespace NorvaVan.Utilities
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UpdatesJson
    {
        // This contains the array of update objects
        [JsonProperty]
        public UpdateJson[] updates;
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class UpdateJson
    {
        // target OOB Version
        [JsonProperty]
        public Version target;

        // package name - currently web url
        [JsonProperty]
        public string package;

        // whether or not to force an upgrade
        [JsonProperty]
        public bool force;
    }

    //This is a centralized class to handle update related activities on 
    //the application side.
    public class UpdateUtil
    {
        private const string UPDATE_URL = "http://www.hp.com";
        private const string UPDATE_NAME = "Glide Update";

        private const string HPOOBEPreferenceRegistryHive = @"SOFTWARE\Velvito-Calmelix\HPActiveSupportSave";
        private const string HPOOBEPreferenceUpdatesRegistryKey = @"OOBE_UpdatesAndOffers";

        private const string HPHCRegistryHive = @"SOFTWARE\Velvito-Calmelix\HPActiveSupport\HPHC";
        private const string HPHCInstallRegistryKey = @"Install";
        private const string OriginalHPHCInstallRegistryKeyValue = null;
        private const string ForcedHPHCInstallRegistryKeyValue = "1";

        private const string HPSFRegistryHive = @"SOFTWARE\Velvito-Calmelix\HPActiveSupport\HPSF";
        private const string HPSFNotifyPopupRegistryKey = @"NotifyPopup";
        private const string OriginalHPSFNotifyPopupRegistryKeyValue = null;
        private const string ForcedHPSFNotifyPopupRegistryKeyValue = "0";

        private const string HPActiveSupportRegistryHive = @"SOFTWARE\Velvito-Calmelix\HPActiveSupport";

        private const string HPTCARegistryKey = @"HPTCA";

        private static ILog m_log = LogManager.GetLogger("UpdateUtil");
        public static string checkInternetURL = "https://support.hp.com/us-en/checkupdates/hpone";
        public static string HPSFProcessName = "HPSF";
        public static string HPSAWindowsServiceProcessName = "HPSystemAnalysisService";
        public static string HPSAWindowsServiceExeName = @"HPSystemAnalysisService/HPSA_Service.exe";
        public static string HPSFAnalysisParameters = @"-ForceAnalysisNow";
        public static string HPSADownloadURL = "https://support.example/hpsa";
        /// <summary>
        /// A default value has forced and available false and update null, which matches what
        /// isUpdateAvailable returns when nothing was downloaded.
        /// </summary>
        public struct updateInfo
        {
            public bool forced;
            public bool available;
            // the update the check read; null when none was found
            public UpdateJson update;
        };

        private static int HPSA_UPDATE_SCAN_ERROR = 999;

        public static UpdateJson getUpdateInfo()
        {
            // A null from WebUtil.DownloadType is what isUpdateAvailable treats as no update.
            return WebUtil.DownloadType<UpdateJson>(getUpdateUrl(), false);
        }

        public static string getUpdateUrl()
        {
            string url = App.AppSettings.get().UpdaterUrl;
            // A setting containing .json anywhere is taken as the full manifest address.
            if (url.Contains(".json")) // full URL
                return url;

            // Otherwise, perform a replace on the base glide url with the updated path
            string baseUrl = WebUtil.getBaseUrl(url, null);
            // Every occurrence of the literal in Replace is removed from the base URL, wherever it
            // appears, before the query with this assembly's version is appended.
            return baseUrl.Replace("glide", "") + "update.php?v=" + AssemblyInfoUtil.Version.ToString();
        }

        public static updateInfo isUpdateAvailable()
        {
            UpdateJson ret = getUpdateInfo();
            updateInfo info = new updateInfo();
            info.forced = false;
            info.available = false;
            if (ret != null)
            {
                // available is true for any non-null download, since the update's target version
                // is not compared with the running version here, and forced copies the manifest's
                // force flag.
                info.available = true;
                info.forced = ret.force;
                info.update = ret;
            }
            return info;
        }

        private static bool launchHPSFAnalysis(string update_executable)
        {
            try
            {
                // Starts the executable through the shell with the fixed analysis argument. It
                // returns true once Start succeeds, not when the analysis finishes, and false if
                // starting throws for any reason.
                var process = new Process
                {
                    StartInfo = {
                        FileName        = update_executable,
                        Arguments       = HPSFAnalysisParameters,
                        UseShellExecute = true
                    }
                };
                process.Start();
                return true;
            }
            catch (Exception)
            {
                // maybe the prog doesn't exist, or the update doesn't support launch via ShellExecute
            }
            return false;
        }

        public static bool isProcessRunning(string nameSubstring)
        {
            // string.Contains is ordinal and case-sensitive, so a fragment matches any process
            // name that includes it with the same case, not only an exact name.
            return Process.GetProcesses().Any(p => p.ProcessName.Contains(nameSubstring));
        }
    }
}
