namespace NorvaVanUtilities
{
    /// <summary>
    /// Names and ids the utilities pass to Windows and to the time service.
    /// </summary>
    internal static class Constants
    {
        // CLSID of the Network List Manager coclass.
        public const string NetworkListManager = "DCB00C01-570F-4A9B-8D69-199FDBA5723B";

        // The interface asked of the thumbnail cache object (IThumbnailCache).
        public const string ShellItemGuid = "F676C15D-596A-4CE2-8234-33996F445DB1";
        // CLSID_LocalThumbnailCache.
        public const string ThumbnailCacheId = "50EF4544-AC9F-4A8E-B21B-8A26180DB13F";

        // Time service; static so that it can be pointed at another server.
        public static string NistTimeAPI = "https://time.example/api/time";
        public const string GetMethod = "GET";
        public const string ApplicationJson = "application/json";
        public const string ApplicationJsonContentType = "application/json; charset=utf-8";
        public const string Utilities = "NorvaVanUtilities";
    }
}
