namespace NorvaVan.Utilities
{
    /// <summary>
    /// States of the app settings that ClippyBoard.ShowProgressBar shows.
    /// </summary>
    public enum status_appsettings
    {
        REFRESHING
    };
}
