/*
 * Builds clip records from dropped text or files, posts them to the clip service, fetches clips
 * and paired devices, deletes clips and devices, and turns timestamps into short relative-time
 * labels. A drop runs dropClip, then processFileDrops for per-file checks, then createClip or
 * createFileClip, then dropClipAsync, then postClip. postClip serializes the Clips batch to JSON
 * and posts it on a worker thread, and the caller learns the outcome through its AsyncCallback as
 * a ClipCallbackResult. getClips and getDevices share one semaphore, so their downloads never
 * overlap. Timestamps are whole epoch seconds shifted by the TimeDelta setting.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using NorvaVan.Properties;
using NorvaVanUtilities.util;

namespace NorvaVan.Utilities
{
    public static class GlideClipboard
    {
        static private ILog m_log = LogManager.GetLogger(typeof(GlideClipboard));
        /// <summary>
        /// Count of one, so getDevices and getClips hold it as a mutual-exclusion lock around their
        /// downloads.
        /// </summary>
        static private SemaphoreSlim m_lock = new SemaphoreSlim(1);

        /// <summary>
        /// Upper bound on files accepted in one drop; both dropClip and processFileDrops return
        /// TooManyClippedFiles above it.
        /// </summary>
        static int MAX_TOTAL_DROPPED_FILES = 50;
        /// <summary>
        /// Size of each batch when dropClip splits a file drop into chunks.
        /// </summary>
        static int MAX_DROPPED_FILES = 50;

        /// <summary>
        /// Selects the chunked path in dropClip; when false the whole file list goes to
        /// processFileDrops at once.
        /// </summary>
        static bool m_chunking = true;

        static private gaTracker mTracker;
        /// <summary>
        /// Values count up from FileTooBig = 0. dropClip and processFileDrops return them, and some
        /// are also reported through the tracker.
        /// </summary>
        public enum error_codes
        {
            FileTooBig = 0, OutOfSpace, NotEnoughSpace, FoldersNotAllowed, UnknownError, Success,
            NotImplemented, NoReponseFromService, NoInternetConnectivity, CountryEmbargoed,
            DORDALIOUninstalled, DownloadFailed, TooManyClippedFiles, FileStatError, NotNetwork,
            CanvasSyncFailed, LoseInternetDORDALIOInstallation, ForcedUpdateNotFoundByDORDALIO
        }
        public static gaTracker Tracker()
        {
            try
            {
                // Created on first use. Returns null if creation throws, so callers in this class
                // call through the result with ?.
                if (null == mTracker)
                {
                    // A failed construction leaves mTracker null, so the next call tries again.
                    mTracker = new gaTracker(App.L_Resource.getTouchPoint());
                }
                return mTracker;
            }catch(Exception e)
            {
                return null;
            }
        }


        /// <summary>
        /// Reads the file type from its extension's MIME type, reports the use to the tracker, and
        /// returns PlayableAttributes with a duration for music or video, or plain
        /// GlideFileAttributes otherwise. Any exception is logged and gives null, which
        /// createFileClip passes on as null attributes and processFileDrops treats as an unreadable
        /// file.
        /// </summary>
        private static GlideFileAttributes CreateFileAttributes(ref FileInfo file, clip_action action)
        {
            try
            {
                string dtype = WebUtil.GetDType(WebUtil.GetMimeType(file.Extension));

                Tracker()?.sendClipFileUse(clip_type.File, action, (int)file.Length, dtype);

                if (dtype == Constants.DEVICE_TYPE_MUSIC || dtype == Constants.DEVICE_TYPE_VIDEO)
                {
                    PlayableAttributes playable_attributes = new PlayableAttributes();
                    playable_attributes.fileLocation = file.FullName;
                    // The metadata reader supplies the duration that only playable types carry.
                    FileMetaData meta = new FileMetaData(playable_attributes.fileLocation);
                    playable_attributes.filename = file.Name;
                    playable_attributes.size = file.Length.ToString();
                    playable_attributes.duration = meta.duration;
                    playable_attributes.dtype = dtype;
                    return playable_attributes;
                }
                else
                {
                    return new GlideFileAttributes()
                    {
                        fileLocation = file.FullName,
                        filename = file.Name,
                        size = file.Length.ToString(),
                        dtype = dtype
                    };
                }
            }
            catch (Exception e)
            {
                m_log.Error("Error CreateFileAttributes: " + e.Message);
            }
            return null;
        }

        /// <summary>
        /// Email is tested before URL, so text that passes both checks is classed as an email. Only
        /// plain text is truncated; emails and URLs keep their full length.
        /// </summary>
        private static TextAttributes CreateTextAttributes(string text, clip_action action)
        {
            //determine email, url, etc

            if (IsEmail(text))
            {
                Tracker()?.sendClipboardUse(clip_type.Email, action);
                return new TextAttributes(text, AttributeType.email);
            }
            else if (UrlUtil.isUrl(text))
            {
                Tracker()?.sendClipboardUse(clip_type.Url, action);
                return new TextAttributes(text, AttributeType.url);
            }
            else //default tex case, just display as regular text
            {
                text = Truncate(text);
                Tracker()?.sendClipboardUse(clip_type.Text, action);
                return new TextAttributes(text, AttributeType.text);
            }
        }

        /// <summary>
        /// Null and empty strings come back unchanged. A 3000-character string comes back as its
        /// first 2800 characters.
        /// </summary>
        public static string Truncate(string value, int maxLength = 2800)
        {
            if (String.IsNullOrEmpty(value)) return value;
            return value.Length <= maxLength ? value : value.Substring(0, maxLength);

        }

        /// <summary>
        /// Copies length elements starting at index into a new array; Array.Copy throws if that
        /// range runs past the end of data.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// Builds a text clip with a fresh GUID id and the current shifted epoch time.
        /// </summary>
        public static Clip createClip(String text, clip_action action)
        {
            string cid = Guid.NewGuid().ToString();

            Clip clip = new Clip
            {
                attributes = CreateTextAttributes(text, action).ToDictionary()
            };
            // The clip type is taken from the "type" entry of the attribute dictionary, so it
            // follows the email, URL or text classification.
            clip.type = clip.attributes["type"];

            clip.time_stamp = Convert.ToDouble(GlideClipboard.epochTime());
            clip.visibility = "1,2";

            clip.clip_id = cid;

            return clip;
        }

        /// <summary>
        /// Stamps a single file with the current time; batch callers use the three-argument
        /// overload so every file shares one stamp.
        /// </summary>
        public static Clip createFileClip(String filePath, clip_action action)
        {
            return createFileClip(filePath, action, GlideClipboard.epochTime());
        }

        /// <summary>
        /// attributes is null when CreateFileAttributes fails; callers must check it before reading
        /// entries.
        /// </summary>
        public static Clip createFileClip(String filePath, clip_action action, string timeStamp)
        {
            FileInfo file = new FileInfo(filePath);
            Clip clip = new Clip
            {
                type = Constants.CLIP_TYPE_DRAG,
                attributes = CreateFileAttributes(ref file, action)?.ToDictionary()
            };
            clip.time_stamp = Convert.ToDouble(timeStamp);
            clip.visibility = "1,2";
            clip.clip_id = Guid.NewGuid().ToString();
            return clip;
        }

        /// <summary>
        /// Text takes precedence when the data holds both text and files. For text, Success is
        /// returned at once while the upload is still running, and the real outcome arrives only
        /// through callback.
        /// </summary>
        public static error_codes dropClip(System.Windows.IDataObject data, string device_id, AsyncCallback callback, clip_action action = clip_action.DragAndDrop)
        {
            m_log.Debug("dropClip");
            Clips clips = new Clips();
            error_codes result = error_codes.Success;
            if (data.GetDataPresent(System.Windows.DataFormats.Text))
            {
                var text = (string)data.GetData(System.Windows.DataFormats.UnicodeText);
                clips.addClip(createClip(text, action));
                dropClipAsync(clips, device_id, callback);
                return result;
            }
            else if (data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Each chunk is uploaded as its own batch with its own callback.
                string[] files = (string[])data.GetData(System.Windows.DataFormats.FileDrop);
                
                if (files.Length > MAX_TOTAL_DROPPED_FILES)
                {
                    return error_codes.TooManyClippedFiles;
                }
                
                WebUtil.SetWebTimeout(1000000);

                if (m_chunking)
                {
                    m_log.Debug("drop file chunking");
                    // Example with 30 files: 30 / 50 + 1 = 1 chunk. At x = 0, (0 + 1) * 50 < 30 is
                    // false, so the length is 30 - 0 = 30 and SubArray(0, 30) takes every file.
                    int number_of_chuncks = files.Length / MAX_DROPPED_FILES + 1;
                    for (var x = 0; x < number_of_chuncks; x++)
                    {
                        result = processFileDrops(files.SubArray(x * MAX_DROPPED_FILES, (x + 1) * MAX_DROPPED_FILES < files.Length ? MAX_DROPPED_FILES : files.Length - (MAX_DROPPED_FILES * x)), device_id, callback, action);
                        // A failing chunk stops the later chunks, but the files of that chunk that
                        // passed their checks have already been posted.
                        if (result != error_codes.Success)
                        {
                            return result;
                        }
                    }

                }
                else
                {
                    result = processFileDrops(files, device_id, callback, action);
                }
                m_log.Debug("exiting dropClip with filedrop");
                return result;
            }
            m_log.Debug("dropClip,Unknown error");
            return error_codes.UnknownError;
        }

        /// <summary>
        /// Checks each path, turns the accepted ones into clips that share one timestamp, and posts
        /// them as a single batch. A rejected file is skipped, not fatal: result holds the code of
        /// the last rejection, yet the accepted files are still posted. An optional clips argument
        /// lets the caller supply a batch that already holds clips.
        /// </summary>
        public static error_codes processFileDrops(string[] files, string device_id, AsyncCallback callback, clip_action action, Clips clips = null)
        {
            m_log.Debug("processFileDrops");
            error_codes result = error_codes.Success;

            if (clips == null)
            {
                clips = new Clips();
            }
            if (files.Length > MAX_TOTAL_DROPPED_FILES)
            {
                return error_codes.TooManyClippedFiles;
            }
            string ts = GlideClipboard.epochTime();
            int add_index = 0;
            // Reports the batch size before filtering, so it counts rejected files too.
            Tracker()?.sendClipFileBatch(action, files.Length);
            //loop through our files
            foreach (string file_uri in files)
            {
                // Sandbox files are skipped silently and leave result unchanged.
                if (FileInSandbox(file_uri))
                {
                    m_log.Debug("File: " + file_uri + " is in Sandbox, ignoring.");
                    continue;
                }

                // File.GetAttributes is not inside a try, so a path that can't be read throws out
                // of this method.
                if ((File.GetAttributes(file_uri) & FileAttributes.Directory)
                               == FileAttributes.Directory)
                {
                    result = error_codes.FoldersNotAllowed;
                    Tracker()?.sendException(error_codes.FoldersNotAllowed);
                    m_log.Debug("File: " + file_uri + " is a directory, ignoring.");
                    continue;
                } 
                else if (Path.GetFileName(file_uri).Length >= 512)
                {
                    result = error_codes.UnknownError;
                    m_log.Debug("File: " + file_uri + " filename length overflow, ignoring.");
                    continue;
                }
                // The path is converted with GetUNCPath before its attributes are read, and the
                // shared ts ties the whole batch to one time.
                Clip clip = createFileClip(FileUtil.GetUNCPath(file_uri), action, ts);
                if (clip.attributes == null)
                {
                    result = error_codes.UnknownError;
                    m_log.Debug("File: " + file_uri + " attributes could not be read, ignoring.");
                    continue;
                }
                // The size entry is the byte count as a string; for example 5,242,880 bytes / 1024
                // / 1024 = 5.0 MB, which is then compared with MAX_FILE_SIZE_DEFAULT.
                string file_size = clip.attributes[GlideFileAttributes.FILE_SIZE];
                if ((Convert.ToDouble(file_size) / 1024.0 / 1024.0) > Constants.MAX_FILE_SIZE_DEFAULT)
                {
                    result = error_codes.FileTooBig;
                    m_log.Debug("File: " + file_uri + " is too large ( " + file_size + "), ignoring.");
                    Tracker()?.sendException(error_codes.FileTooBig);
                    continue;
                }
                else
                {
                    // add_index counts only accepted files: if the first path is a folder and two
                    // files follow, they get add_order 0 and 1.
                    clip.add_order = add_index++;
                    m_log.Debug("File: " + file_uri + ", add_order index = " + clip.add_order);
                    clips.addClip(clip);
                }
            }
            //Once we have all files, we can send them up to the service
            if (clips.clips.Length > 0)
            {
                m_log.Debug("sending to dropClipAsync after loop");
                dropClipAsync(clips, device_id, callback);
            }
            m_log.Debug("exiting processFileDrops");
            return result;
        }

        /// <summary>
        /// A case-sensitive string prefix test against the sandbox directory path.
        /// </summary>
        private static bool FileInSandbox(string fileUri)
        {
            string sandboxDir = Constants.GetSandboxDirectory();
            return fileUri.StartsWith(sandboxDir);
        }

        /// <summary>
        /// Because this method is async void, callers can't await it; the callback is its only way
        /// to report back. success needs a response and an empty or null failed list.
        /// </summary>
        public async static void dropClipAsync(Clips clips, string device_id, AsyncCallback callback)
        {
            m_log.Debug("entering dropClipAsync, clip drop:  " + clips.clips + " from dropClipAsync to " + device_id);
            var retClip = await postClip(clips, device_id);
            //Since this task executes off main thread, call invoke callback passed from main app to refresh things
            if (callback != null)
            {
                var success = retClip != null;
                success = success && (retClip.failed == null || retClip.failed.Length == 0);
                m_log.Debug("invoking callback after async clipdrop success:  " + clips.clips + " from dropClipAsync to " + device_id);
                var result = new ClipCallbackResult(success, retClip);
                callback(result);
            }
            m_log.Debug("exiting dropClipAsync, clip drop:  " + clips.clips + " from dropClipAsync to " + device_id);
        }

        /// <summary>
        /// Blocks the calling thread on postClip's result. It returns false when no response came
        /// back or when the response lists any failed clips.
        /// </summary>
        public static bool dropClipSync(Clips clips, string device_id)
        {

            var retClip = postClip(clips, device_id).Result;
            //Returns true if we were able to make a POST request to poid and no failed transactions were returned
            bool result = false;
            if (retClip != null)
            {
                result = retClip != null;
                result = result && (retClip.failed == null || retClip.failed.Length == 0);
            }
            return result;
        }

        /// <summary>
        /// Serializes the batch to UTF-8 JSON and posts it to the clip URL for device_id. The
        /// blocking WebUtil call runs through Task.Run so that awaiting callers are not held up;
        /// the HTTP status code is read but not used.
        /// </summary>
        async private static Task<ClipResponseArray> postClip(Clips clip, string device_id)
        {
            ClipResponseArray result = null;
            try
            {
                var clipJson = JsonConvert.SerializeObject(clip);
                string url = Constants.CLIP_POST_URL + "/" + device_id;
                var byteArr = UTF8Encoding.UTF8.GetBytes(clipJson);
                HttpStatusCode HttpCode;
                result = await Task.Run(() => WebUtil.PostData<ClipResponseArray>(url, null, byteArr, out HttpCode, true));
            }
            catch (Exception e)
            {
                m_log.Error("Error postClip: " + e);
                // On an exception the caller gets null, as when no response came.
                result = null;
            }

            return result;
        }

        /// <summary>
        /// The clip's id is appended to the device's clip URL and the request carries the shifted
        /// epoch time in a Time-Stamp header. Only HTTP 200 counts as success, and an exception
        /// gives false.
        /// </summary>
        public static bool deleteClip(string deviceId, string clip_id)
        {
            try
            {
                var url = Constants.CLIP_POST_URL + "/" + deviceId + "/" + clip_id;
                var headers = new WebHeaderCollection();
                headers.Add("Time-Stamp", GlideClipboard.epochTime());
                HttpStatusCode HttpCode = (WebUtil.DeleteData(url, headers));
                return HttpCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                m_log.Error("Error deleteClip: " + e);
                return false;
            }
        }

        /// <summary>
        /// The same DELETE pattern as deleteClip, sent to the pair URL for myDeviceId with
        /// removeDeviceId appended.
        /// </summary>
        public static bool deleteDevice(string removeDeviceId, string myDeviceId)
        {
            try
            {
                var url = Constants.PAIR_POST_URL + "/" + myDeviceId + "/" + removeDeviceId;
                var headers = new WebHeaderCollection();
                headers.Add("Time-Stamp", GlideClipboard.epochTime());
                HttpStatusCode HttpCode = (WebUtil.DeleteData(url, headers));
                return HttpCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                m_log.Error("Error deleteDevice: " + e);
                return false;
            }
        }

        /// <summary>
        /// Uses the literal "all" segment in place of a clip id, with the same DELETE pattern as
        /// deleteClip.
        /// </summary>
        public static bool clearClips(string myDeviceId)
        {
            try
            {
                var url = Constants.CLIP_POST_URL + "/" + myDeviceId + "/all";
                var headers = new WebHeaderCollection();
                headers.Add("Time-Stamp", GlideClipboard.epochTime());
                HttpStatusCode HttpCode = (WebUtil.DeleteData(url, headers));
                return HttpCode == HttpStatusCode.OK;
            }
            catch (Exception e)
            {
                m_log.Error("Error clearClips: " + e);
                return false;
            }
        }

        /// <summary>
        /// Returns whole seconds since the Unix epoch plus the TimeDelta setting, as a string. The
        /// integer tick division truncates: 15,000,000 ticks (1.5 s) gives 1 second before
        /// TimeDelta is added.
        /// </summary>
        static private string epochTime()
        {
            DateTime epochLocal = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            double epochTicks = Convert.ToDouble((DateTime.UtcNow.Ticks - epochLocal.Ticks) / 10000000) + NorvaVan.Properties.Settings.Default.TimeDelta;
            return epochTicks.ToString();
        }

        /// <summary>
        /// Parses sTS as epoch seconds and converts it to local time. If parsing throws, the value
        /// stays at the epoch itself, which is more than seven days back and so shows as a
        /// yyyy-MM-dd date.
        /// </summary>
        public static string transformTimeStamp(String sTS)
        {
            DateTime epochLocal = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                epochLocal = epochLocal.AddSeconds(Convert.ToDouble(sTS)).ToLocalTime();
            }
            catch
            {

            }


            return transformTimeStamp(epochLocal);
        }

        //returns a  user friendly time delta
        public static string transformTimeStamp(DateTime localTime)
        {
            DateTime epochLocalTime;

            // The current time is shifted by TimeDelta so it sits on the same clock as the stamps
            // made by epochTime.
            DateTime epochLocal = DateTime.Now;
            epochLocal = epochLocal.AddSeconds(NorvaVan.Properties.Settings.Default.TimeDelta);
            epochLocalTime = epochLocal.ToUniversalTime();

            return transformTimeStamp(localTime.ToLocalTime(), epochLocalTime.ToLocalTime());
        }

        //returns a  user friendly time delta
        public static string transformTimeStamp(DateTime localTime, DateTime currentTime)
        {
            TimeSpan ts = currentTime - localTime;

            if (ts.TotalSeconds < 60)
            {
                return get_text("time_passed", 0);
            }
            else if (ts.TotalMinutes < 60)
            {
                // Counts are truncated, so 1.9 minutes still counts as 1 and takes the singular
                // key; 150 seconds gives 2 and "min_passed".
                if ((int)ts.TotalMinutes > 1)
                {
                    return get_text("min_passed", (int)ts.TotalMinutes);
                }
                else
                {
                    return get_text("min_passed_s", (int)ts.TotalMinutes);
                }
            }
            else if (ts.TotalHours < 24 && localTime.Day == currentTime.Day)
            {
                // 90 minutes on the same day gives (int)1.5 = 1 and so the singular hour key.
                if ((int)ts.TotalHours > 1)
                {
                    return get_text("hours_passed", (int)ts.TotalHours);
                }
                else
                {
                    return get_text("hour_passed_s", (int)ts.TotalHours);
                }
            }
            else if (ts.TotalHours < 48 && localTime.Day == currentTime.AddDays(-1).Day)
            {
                return get_text("yesterday", 0);
            }
            else
            {
                if (ts.TotalDays <= 7)
                {
                    return localTime.ToString("dddd");
                }
                else
                {
                    return localTime.ToString("yyyy-MM-dd");
                }
            }
        }



        /// <summary>
        /// Without a running WPF Application it uses built-in English strings, and an unknown key
        /// gives an empty string. Otherwise it treats the localized resource string as a format
        /// pattern and places val into it.
        /// </summary>
        static string get_text(String key, int val)
        {
            if (System.Windows.Application.Current == null)
            {
                switch (key)
                {
                    case "time_passed":
                        return "moments ago";
                    case "min_passed":
                        return String.Format("{0}m ago", val);
                    case "min_passed_s":
                        return String.Format("a minute ago", val);
                    case "hours_passed":
                        return String.Format("{0}h ago", val);
                    case "hour_passed_s":
                        return String.Format("{0}h ago", val);
                    case "yesterday":
                        return "yesterday";
                    default:
                        return "";

                }
            }
            else
            {
                return String.Format(App.L_Resource.getString(key), val);
            }
        }

        /// <summary>
        /// Waits on m_lock so it can't overlap getClips, then downloads the paired devices for this
        /// device's ID. It returns null both on failure and when the response has no list. locked
        /// ensures Release runs only if WaitAsync completed.
        /// </summary>
        public static async Task<List<PairedInfo>> getDevices()
        //get devices from paired with my device.
        {
            bool locked = false;
            try
            {
                string url;
                await m_lock.WaitAsync();
                locked = true;
                Settings settings = App.apr();
                url = Constants.DEVICES_POST_URL + "/" + settings.DeviceID;

                var pis = WebUtil.DownloadType<PairedInfos>(url);
                if (pis != null && pis.pairedInfos != null)
                {
                    return pis.pairedInfos.ToList();
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                m_log.Error(e.Message);
                return null;
            }
            finally
            {
                if (locked)
                {
                    m_lock.Release();
                }
            }
        }

        /// <summary>
        /// Locks the same way as getDevices, but returns an empty list, never null, on failure or
        /// when there are no clips.
        /// </summary>
        public static async Task<List<Clip>> getClips()
        {
            bool locked = false;
            try
            {
                await m_lock.WaitAsync();
                locked = true;
                string url;
                Settings settings = App.apr();
                url = Constants.CLIP_POST_URL + "/" + settings.DeviceID;


                var pis = WebUtil.DownloadType<Clips>(url);
                if (pis != null && pis.clips != null)
                {
                    return pis.clips.ToList();
                }
                else
                {
                    return new List<Clip>();
                }
            }
            catch (Exception e)
            {
                m_log.Error(e.Message);
                return new List<Clip>();
            }
            finally
            {
                if (locked)
                {
                    m_lock.Release();
                }
            }
        }

        /// <summary>
        /// Strings containing ".." are rejected first; otherwise the MailAddress constructor
        /// decides. Only FormatException maps to false, and any other exception reaches the caller.
        /// </summary>
        public static bool IsEmail(string emailaddress)
        {
            try
            {
                if (emailaddress.Trim().Contains("..")) return false;
                var emailFilter = new System.Net.Mail.MailAddress(emailaddress);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Text types reuse the Word image. Each call builds a new GlideClipboardImages to read one
        /// image from it.
        /// </summary>
        public static BitmapImage getOfficeImage(String ctype)
        {
            if (Constants.isPdfType(ctype))
            {
                return new GlideClipboardImages().m_pdfImage;
            }
            else if (Constants.isWordType(ctype))
            {
                return new GlideClipboardImages().m_wordImage;
            }
            else if (Constants.isExcelType(ctype))
            {
                return new GlideClipboardImages().m_excelImage;
            }
            else if (Constants.isPptType(ctype))
            {
                return new GlideClipboardImages().m_pptImage;
            }
            else if (Constants.isTextType(ctype))
            {
                return new GlideClipboardImages().m_wordImage;
            }
            else
            {
                return new GlideClipboardImages().m_unknownImage;
            }
        }

        /// <summary>
        /// Assumes controlItems is ordered newest first by time_stamp and returns the index that
        /// keeps that order. With stamps [300, 200, 100]: new 350 gives 0, new 150 gives 2, new 50
        /// gives Count (3). A new 200 gives 2, placing it after the existing equal stamp, while a
        /// tie with the first item goes to the front.
        /// </summary>
        public static int getInsertIndex(ClipControlCollection<ClipControl> controlItems, Clip newClip)
        {
            if (controlItems.Count == 0)
            {
                return 0;
            }

            ClipControl cc = controlItems[0] as ClipControl;
            if (newClip.time_stamp >= cc.clip.time_stamp)
            {
                return 0;
            }
            else
            {
                for (int x = 1; x < controlItems.Count; x++)
                {
                    cc = controlItems[x] as ClipControl;
                    Clip clip = cc.clip;
                    if (clip.time_stamp < newClip.time_stamp)
                    {
                        m_log.Debug("getInsertIndex old clip: " + clip.ToString());
                        m_log.Debug("getInsertIndex new clip: " + newClip.ToString());
                        m_log.Debug("getInsertIndex : " + x);
                        return x;
                    }
                }
            }
            return controlItems.Count;
        }
    }
}
