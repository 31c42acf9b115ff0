using Newtonsoft.Json;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;

namespace NorvaVanUtilities
{
    /// <summary>
    /// Client half of the program's named pipe; the server half listens on getPipeName(sid).
    /// </summary>
    public static class GlidepipeConnectionUtil
    {
        private const string m_pipeNamePrefix = "NorvaVanPipeGlobal";

        /// <summary>
        /// One pipe per user, named after the user's SID.
        /// </summary>
        public static string getPipeName(string userSid)
        {
            return m_pipeNamePrefix + userSid;
        }

        /// <summary>
        /// Connects to the current user's pipe, writes the message as JSON and closes.
        /// </summary>
        public static void sendExplorerMsgToPipeServer(SendToGlideJson message)
        {
            string pipeName = getPipeName(WindowsIdentity.GetCurrent().User.Value);
            using (NamedPipeClientStream pipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
            {
                pipeClient.Connect(3000);
                using (StreamWriter writer = new StreamWriter(pipeClient))
                {
                    writer.Write(JsonConvert.SerializeObject(message));
                    writer.Flush();
                }
            }
        }
    }
}
