/*
 * Launches a program from the current working directory, optionally with the runas verb, and
 * reports success only when it exits with code zero.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;


namespace NorvaVanUtilities
{
    /// <summary>
    /// A utility class to start programs in the current working directory.
    /// Runs elevated only when asked to.
    /// </summary>
    public class ProcessUtil
    {
        public static async Task<bool> StartProcessFromCurrentWorkingDir(string processName, string args, bool runas)
        {
            // Resolved against the working directory at call time, which may differ from the
            // executable's own folder.
            var fullyQualifiedPath = Path.Combine(Directory.GetCurrentDirectory(), processName);
            try
            {
                using (var process = new Process())
                {
                    var startInfo = new ProcessStartInfo();
                    startInfo.FileName = fullyQualifiedPath;
                    if (runas)
                    {
                        startInfo.Verb = "runas";
                    }
                    startInfo.Arguments = args;
                    process.StartInfo = startInfo;

                    process.Start();

                    // The wait runs on a pool thread, so the caller is not blocked while the child
                    // runs.
                    await Task.Run(() =>
                    {
                        process.WaitForExit();
                    });

                    return (0 == process.ExitCode);
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a missing file, is logged and reported as false, like a
                // nonzero exit code.
                m_log.Error("StartProcessFromCurrentWorkingDir Issue:" + ex.Message);
                return false;
            }
        }

        private static ILog m_log = LogManager.GetLogger(typeof(ProcessUtil));
    }
}
