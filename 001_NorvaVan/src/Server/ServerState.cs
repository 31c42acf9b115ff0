namespace NorvaVan.Server
{
    /// <summary>
    /// The hub's State, numbered like the pause flag HubStatusHandler sends (pause/1 pauses,
    /// pause/0 resumes).
    /// </summary>
    public enum ServerState
    {
        Running = 0,
        Paused = 1
    }
}
