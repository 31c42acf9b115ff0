using System.Threading.Tasks;

namespace NorvaVan.Server
{
    /// <summary>
    /// The board's side of the connection to the local service: the service's activity, the clips
    /// and the paired devices come back through the handlers.
    /// </summary>
    public interface IServerConnection
    {
        GlideActivityChangedDelegate GlideActivityChangedHandler { get; set; }

        DevicesChangedDelegate DevicesChangedHandler { get; set; }

        ClipsChangedDelegate ClipsChangedHandler { get; set; }

        Task startServer();

        Task getClips();

        Task getDevices();

        /// <summary>
        /// Posts the JSON request to url and gives back the response body.
        /// </summary>
        Task<string> sendRequest(string url, string request);

        void sync();

        void pauseService();

        void ressumeService();
    }
}
