/*
 * Collects the service connection's log texts as string constants, so each line's wording lives in
 * one place.
 */
namespace NorvaVan.Server
{
    /// <summary>
    /// Log lines of the service connection; each is followed by the value it reports.
    /// </summary>
    public static class LOG_MESSAGES
    {
        /// <summary>
        /// Ends in a space, so the session SID appended to it stays apart from the label.
        /// </summary>
        public const string MSG_SERVER_CONNECTION_SESSION_SID = "ServerConnection: session SID ";
        public const string MSG_SERVER_CONNECTION_START_SERVER = "ServerConnection: start server";
        public const string MSG_SERVER_CONNECTION_GET_CLIPS = "ServerConnection: get clips";
        public const string MSG_SERVER_CONNECTION_GET_DEVICES = "ServerConnection: get devices";
        public const string MSG_SERVER_CONNECTION_SEND_REQUEST = "ServerConnection: send request to ";
        public const string MSG_SERVER_CONNECTION_SERVER_EVENT = "ServerConnection: server event ";
        /// <summary>
        /// Ends with a colon and a space, so whatever is appended reads as the failure's detail.
        /// </summary>
        public const string MSG_ERROR_SERVER_EVENT_HANDLER = "ServerConnection: server event handler failed: ";
        public const string MSG_SYNCING_START = "ServerConnection: syncing start";
        public const string MSG_SERVER_GETHUBSTATUS_ERROR = "ServerConnection: getting the hub status failed: ";
    }
}
