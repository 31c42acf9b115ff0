namespace NorvaVan.Server
{
    /// <summary>
    /// The hub's status for this user, as HubStatusHandler reads it from the local service.
    /// </summary>
    public interface IHubStatus
    {
        bool isReadModeEnabled();

        bool isReadyModeInstalled();

        bool highPerformanceEnabled();

        bool isInternetAvailable();

        bool isUpdateAviable();
    }
}
