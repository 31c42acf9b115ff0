/*
 * Runs a pool of named-pipe listeners, each of which accepts one client, reads its whole message
 * and passes the text to a registered callback on a pool task. Initialize sets the pipe name from
 * the user's SID, adds the handler and starts eight listeners keyed "0" to "7" in a shared
 * concurrent dictionary. After each connection, the callback disposes its stream and creates a new
 * listener under the same key, until Destroy sets the shared flag. CheckIfPipeIsReady separately
 * probes a different pipe owned by the service, and GetNamedPipeClientExePath resolves a connected
 * client's executable.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;

namespace NorvaVan.Utilities
{
    static class GlidepipeConnectionUtil
    {
        public static string PipeName
        {
            get { return m_pipeName; }
        }
        public delegate void ReceiveHandler(string str);
        static private ILog m_log = LogManager.GetLogger(typeof(GlidepipeConnectionUtil));

        /// <summary>
        /// This is the default name, which Initialize replaces with one derived from the SID.
        /// </summary>
        static private string m_pipeName = "NorvaVanPipeGlobal";
        static private string m_currentUserSid;
        /// <summary>
        /// This count bounds the listeners, not the pipe limit: each stream is created with
        /// MaxAllowedServerInstances.
        /// </summary>
        static private int m_maxPipeInstances = 8;
        /// <summary>
        /// Keys are listener ids. Recreating a listener overwrites its own entry, so the dictionary
        /// never grows past the ids InitializePipe hands out.
        /// </summary>
        static private ConcurrentDictionary<string, NamedPipeServerStream> m_pipeServers = new ConcurrentDictionary<string, NamedPipeServerStream>();
        /// <summary>
        /// Read in the connection callback's finally. Once it is true, a listener that completes is
        /// not replaced. Initialize resets it.
        /// </summary>
        static private bool m_destroyed = false;
        static private ReceiveHandler m_Receive = null;
        static public ReceiveHandler Receiver
        {
            get { return m_Receive; }
            set { m_Receive = value; }
        }

        /// <summary>
        /// Disposes every pipe server and stops their listeners from being made again; the
        /// dictionary entries remain afterwards.
        /// </summary>
        static public void Destroy()
        {
            m_destroyed = true;
            foreach (var server in m_pipeServers)
            {
                using (var pipeServer = server.Value)
                {
                    pipeServer.Close();
                }
            }
        }
        static public void Initialize(ReceiveHandler receive, string currentUserSid)
        {
            m_currentUserSid = currentUserSid;
            m_pipeName = NorvaVanUtilities.GlidepipeConnectionUtil.getPipeName(currentUserSid);
            // This uses +=, so calling Initialize twice registers the handler twice and each
            // message reaches both registrations.
            Receiver += receive;
            m_destroyed = false;
            // Listeners start only after the name and handler are set, because a client can
            // connect as soon as the first wait begins.
            InitializePipe();
        }
        static public void CheckIfPipeIsReady()
        {
            try
            {
                // This pipe is not m_pipeName and nothing is read from it; only whether a
                // connection succeeds matters.
                string checkReadyPipeName = "readyForConnectionGlobal";
                using (NamedPipeClientStream pipeCheck = new NamedPipeClientStream(".",
                 checkReadyPipeName, PipeDirection.In, PipeOptions.None))
                {
                    // Waits up to 3000 ms. A timeout or any other failure is logged and swallowed,
                    // so the caller proceeds either way.
                    pipeCheck.Connect(3000);
                }
            }
            catch (Exception ex)
            {
                m_log.Error("Connection on Pipe timeout, check NorvaVanService status", ex);
            }
        }
        static private void InitializePipe()
        {
            // Ids are the loop counters as strings, "0" to "7".
            for (int count = 0; count < m_maxPipeInstances; count++)
                StartPipeCreation("" + count);
        }

        static private void StartPipeCreation(string id)
        {
            try
            {
                PipeSecurity pipeSecurity = new PipeSecurity();

                // Starts the ACL with a full-control deny entry for the SID given in the string.
                PipeAccessRule macDenyPipeAccessRule = new PipeAccessRule(@"SID=S-1-15-2-2", PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Deny);
                pipeSecurity.AddAccessRule(macDenyPipeAccessRule);
                PipeAccessRule denyPipeAccessRule = new PipeAccessRule(string.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName), PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
                pipeSecurity.AddAccessRule(denyPipeAccessRule);

                // Also grants LocalSystem full control, so a service running as SYSTEM can
                // connect.
                SecurityIdentifier securityIdentifier = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
                PipeAccessRights accountRights = PipeAccessRights.FullControl;
                PipeAccessRule adminPipeAccessRule = new PipeAccessRule(securityIdentifier, accountRights, System.Security.AccessControl.AccessControlType.Allow);
                pipeSecurity.AddAccessRule(adminPipeAccessRule);

                NamedPipeServerStream pipeServer =
                    new NamedPipeServerStream(m_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte,
                        PipeOptions.Asynchronous, 0, 0, pipeSecurity);

                // The stream is stored before the wait begins, because the callback looks it up by
                // id and could run immediately.
                m_pipeServers[id] = pipeServer;
                m_pipeServers[id].BeginWaitForConnection(new AsyncCallback(WaitForConnectionCallBack), id);
                m_log.Debug("New PipeServer " + id);
            }
            catch (Exception ex)
            {
                // The failure is only logged. Nothing retries this id, so that slot stays without
                // a listener until Initialize runs again.
                m_log.Debug("PipeServer ID: " + id + " creation failed. Reason: " + ex.Message);
            }
        }

        /// <summary>
        /// Handles one client per connection, then recreates the listener for the same id in
        /// finally unless the pipe servers were destroyed.
        /// </summary>
        static private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            // Get the pipe
            String pipeId = iar.AsyncState as String;
            try
            {
                // The using disposes this stream after a single client, so every connection ends
                // with a fresh stream being created in finally.
                using (NamedPipeServerStream pipeServer = m_pipeServers[pipeId])
                {
                    m_log.Debug("Got notification from " + pipeId);
                    pipeServer.EndWaitForConnection(iar);
                    pipeServer.WaitForPipeDrain();
                    m_log.Debug("Pipe Drained " + pipeId);
                    // Read the request from the client.
                    using (StreamReader reader = new StreamReader(pipeServer))
                    {
                        // ReadToEnd returns only once the client closes its end, so a client that
                        // keeps the pipe open blocks this pool thread.
                        string str = reader.ReadToEnd();
                        m_log.Debug("String read: " + str + " On pipe " + pipeId);
                        // The handler runs on its own task, so disconnecting and recreating the
                        // listener don't wait on it.
                        CreateReceiverTask(str);
                        pipeServer.Disconnect();
                        m_log.Debug("Pipe Disconnected " + pipeId);
                    }
                }
            }
            catch (Exception ex)
            {
                 m_log.Error("WaitForConnectionCallBack got exception: " + ex.Message + " On pipe " + pipeId );
                if(m_pipeServers[pipeId].IsConnected)
                {
                    m_log.Debug("Pipe Disconnecting" + pipeId);
                    m_pipeServers[pipeId].Disconnect();
                }
            }
            finally
            {
                if (!m_destroyed)
                {
                    // Because recreation sits in finally, the slot comes back after success and
                    // after an exception alike; only Destroy stops it.
                    StartPipeCreation(pipeId);
                }
            }
        }

        /// <summary>
        /// Gets the client's process id from the pipe handle, opens that process with limited query
        /// rights and reads its full image path into a 1024-character buffer. Returns "" if any of
        /// those steps fails.
        /// </summary>
        static public string GetNamedPipeClientExePath(NamedPipeServerStream server)
        {
            uint processId;
            if (!NorvaVanUtilities.WindowsNativeMethod.GetNamedPipeClientProcessId(server.SafePipeHandle.DangerousGetHandle(), out processId))
                return "";

            StringBuilder path_buffer = new StringBuilder(1024);

            IntPtr processHandle = NorvaVanUtilities.WindowsNativeMethod.OpenProcess(NorvaVanUtilities.WindowsNativeMethod.ProcessAccessFlags.PROCESS_QUERY_LIMITED_INFORMATION, false, (int)processId);
            if (processHandle != IntPtr.Zero)
            {
                // buf_len goes in as the buffer capacity and comes back as the number of
                // characters written.
                int buf_len = path_buffer.Capacity;
                try
                {
                    if (NorvaVanUtilities.WindowsNativeMethod.QueryFullProcessImageName(processHandle, 0, path_buffer, ref buf_len))
                    {
                        return path_buffer.ToString();
                    }
                }
                finally
                {
                    // The handle is closed on both the success return and the failure path.
                    NorvaVanUtilities.WindowsNativeMethod.CloseHandle(processHandle);
                }
            }

            // Reached when OpenProcess or the image-name query failed; the error code is only
            // logged.
            uint error = NorvaVanUtilities.WindowsNativeMethod.GetLastError();
            m_log.Debug("Last error = " + error);
            return "";
        }

        static public bool CheckIfInstanceIsAllowed(string path)
        {
            if (!NorvaVanUtilities.CryptUtil.CheckIfFileHasSamePublicKey(path) && !(path.ToLower().Equals(@"c:\windows\system32\spoolsv.exe")))
            {
                return false;
            }               
            return true;
        }

        static public void CreateReceiverTask(string s)
        {
            // Messages that arrive while no handler is set are dropped. Each message gets its own
            // Task.Run, so handler calls can overlap and finish out of arrival order.
            if (m_Receive != null)
            {
                Task.Run(() =>
                {
                    m_Receive(s);
                });
            }
        }
    }
}
