using log4net;
using log4net.Appender;
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// Sends the program's log to the sync server.
    /// </summary>
    public static class LogUploader
    {
        private static readonly ILog m_log = LogManager.GetLogger(typeof(LogUploader));

        /// <summary>
        /// The device id is appended, as on the other sync server routes.
        /// </summary>
        public static string LOG_UPLOAD_URL = Constants.INFO_URL + "/logs/";

        /// <summary>
        /// Uploads the newest log file beside the files the log4net file appenders write: the one in
        /// use, since a roll-over renames the full file and starts a new one.
        /// </summary>
        public static void uploadMostRecentlyCreatedLog()
        {
            try
            {
                FileInfo log = LogManager.GetRepository().GetAppenders().OfType<FileAppender>()
                    .Select(appender => new FileInfo(appender.File))
                    .SelectMany(file => file.Directory.GetFiles(file.Name + "*"))
                    .OrderByDescending(file => file.CreationTimeUtc)
                    .FirstOrDefault();
                if (log == null)
                {
                    m_log.Debug("No log file to upload");
                    return;
                }

                byte[] content;
                // The appender keeps the file open for writing, so it is read with writers allowed.
                using (var stream = new FileStream(log.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    content = memory.ToArray();
                }

                using (var client = new WebClient())
                {
                    client.UploadData(LOG_UPLOAD_URL + NorvaVan.Properties.Settings.Default.DeviceID, content);
                }
                m_log.Debug("Uploaded log " + log.Name);
            }
            catch (Exception e)
            {
                m_log.Error("Error uploading the log: " + e.Message);
            }
        }

        /// <summary>
        /// Writes out what the appenders still hold before uploading, as on exit.
        /// </summary>
        public static void forceLogUpload()
        {
            LogManager.Flush(5000);
            uploadMostRecentlyCreatedLog();
        }
    }
}
