/*
 * Produces WPF thumbnails for local files through one background queue shared by the whole
 * process. The callback overload of getThumbnail wraps a request in a ThumbnailQueueItem and hands
 * it to the static ThumbnailQueueWorker. That worker's BackgroundWorker thread takes items one at
 * a time, asks ThumbnailCache for a System.Drawing bitmap and raises the item's event with a
 * ThumbnailQueueEventArgs. The async overload first checks that the file exists and reuses a PNG
 * cached under a SHA-256-derived name if there is one. Otherwise it queues a request whose handler
 * writes that PNG, reloads it as a frozen BitmapImage and completes a TaskCompletionSource. Queued
 * results arrive on the worker thread.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using log4net;
using NorvaVanUtilities;
using Microsoft.WindowsAPICodePack.Shell;
using System.Drawing.Imaging;
using System.Drawing;
using System.Windows.Media;

namespace NorvaVan.Utilities
{
    public static class ThumbnailUtil
    {
        private static ILog m_log = LogManager.GetLogger(typeof(ThumbnailUtil));
        /// <summary>
        /// Created once in the static initializer, and its constructor starts the worker thread at
        /// once, so all requests share one queue and are handled one at a time in arrival order.
        /// </summary>
        private static ThumbnailQueueWorker mThumbailQueueWorker = new ThumbnailQueueWorker();
        private static Uri m_jpgUri = new Uri(@"pack://application:,,,/Resources/JPEG-Document-icon.jpg", System.UriKind.Absolute);
        static readonly int DEFAULT_THUMBNAIL_SIZE = 512;
        static readonly int MAX_PATH = 260;

        /// <summary>
        /// Returns at once; eventHandler is raised later on the worker thread with canceled, error
        /// or bitMap set in the args. Every request uses the fixed size of 512.
        /// </summary>
        public static void getThumbnail(string path, NorvaVan.Utilities.ThumbnailQueueItem.ThumbnailLoadedEventHandler eventHandler, CancellationToken cs)
        {
            // ShellThumbnail's getThumbnail function should only take care of loading local thumbnails
            // fetching thumbnails from web should be handled separately
            int thumbnailSize = DEFAULT_THUMBNAIL_SIZE;
            ThumbnailQueueItem tqi = new ThumbnailQueueItem(path, thumbnailSize, eventHandler, cs);
            mThumbailQueueWorker.GetThumbnail(tqi);
        }

        /// <summary>
        /// Returns null when DIsValidFile rejects the path, when the worker reports an error or
        /// cancellation, or when writing or reloading the PNG throws. Any other result is frozen
        /// and can be used from any thread.
        /// </summary>
        public static async Task<BitmapSource> getThumbnail(string path, CancellationToken cs)
        {
            if (!DIsValidFile(path))
            {
                m_log.Error("getThumbnail(): failed since file is not found: " + path);
                return null;
            }
            #region img thumbnail
            // The cache file is named after the file's full path, so each file has its own
            // thumbnail PNG.
            string thumbnailPath = getThumbnailParentLocation(path);
            // An existing PNG under the hashed name is returned as is, without going through the
            // queue.
            if (File.Exists(thumbnailPath))
            {
                BitmapImage loaded = loadImage(thumbnailPath);
                loaded.Freeze();
                return loaded;
            }

            // Bridges the event-based queue to await. The handler calls SetResult after its
            // try/catch, so the task completes with null rather than faulting when anything inside
            // fails.
            var tcs = new TaskCompletionSource<BitmapSource>();
            ThumbnailQueueItem.ThumbnailLoadedEventHandler imgReadyHandler = (s, e) =>
            {
                BitmapSource bitmap = null;
                try
                {
                    ThumbnailQueueEventArgs tqea = e as ThumbnailQueueEventArgs;
                    if (tqea != null)
                    {
                        if (tqea.error)
                        {
                            m_log.Error("getThumbnail(): error loading image: " + path);
                        }
                        else if (tqea.bitMap != null)
                        {
                            // The System.Drawing bitmap from the queue is owned by this handler
                            // and is disposed once it has been encoded.
                            using (tqea.bitMap)
                            {
                                using (var mem = new MemoryStream())
                                {
                                    // FileMode.Create truncates any existing cache file, so a
                                    // concurrent writer for the same file overwrites rather than
                                    // appends.
                                    using (var fs = new FileStream(thumbnailPath, FileMode.Create, FileAccess.ReadWrite))
                                    {
                                        tqea.bitMap.Save(mem, System.Drawing.Imaging.ImageFormat.Png);
                                        var data = mem.ToArray();
                                        fs.Write(data, 0, data.Length);
                                        fs.Flush();
                                    }
                                }
                            }
                            // Reading the PNG back from disk gives the same loadImage result that
                            // the cache-hit path returns.
                            bitmap = loadImage(thumbnailPath);
                            bitmap.Freeze();
                        }
                    }
                }
                catch (Exception ex)
                {
                    m_log.Error("getThumbnail(): error loading image: " + path, ex);
                }
                tcs.SetResult(bitmap);
            };
            // The same token decides whether the worker skips the request. A skipped request gets
            // canceled args with no bitmap, so the task yields null.
            getThumbnail(path, imgReadyHandler, cs);

            // Fetching resultant image may take time, so result of this is awaited
            return await tcs.Task;
            #endregion
        }

        /// <summary>
        /// BitmapCacheOption.OnLoad makes EndInit read the whole stream into memory, so the image
        /// stays valid after the using block closes the file. Freeze then lets other threads use
        /// it. Returns null only for a null path.
        /// </summary>
        private static BitmapImage loadImage(string eImagePath)
        {
            BitmapImage src = null;
            if (eImagePath != null)
            {
                var image = new BitmapImage();
                using (var fs = File.OpenRead(eImagePath))
                {
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = fs;
                    image.EndInit();
                }
                image.Freeze();
                image.StreamSource.Dispose();
                src = image;
            }
            return src;
        }

        // sanity check used to make sure we aren't loading a thumbnail for an invalid file
        private static bool DIsValidFile(string eFilePath)
        {
            // we don't have to do anything really fancy here, simply create a directory info object for the parent
            // folder and see if it exists
            if (eFilePath.Length < MAX_PATH)
            {
                // Paths under MAX_PATH (260) characters go straight to File.Exists. Longer paths
                // resolve the longest prefix that fits, then match the remaining names one level
                // at a time.
                return File.Exists(eFilePath);
            }

            // Example with C:, a 120-character folder A, a 120-character folder B and a
            // 50-character file name F (295 characters in all). The prefix grows to C:\A (123) and
            // then C:\A\B (244). At F, 244 + 50 ≥ 260, so parts becomes just [F], no folders are
            // descended and F is looked up among the files of C:\A\B.
            string[] parts = eFilePath.Split('\\');
            StringBuilder dir = new StringBuilder(parts[0]);
            for (int i = 1; i < parts.Length; i++)
            {
                if (dir.Length + parts[i].Length >= MAX_PATH)
                {
                    // parts now holds only the names still to resolve, starting with the first one
                    // that did not fit.
                    parts = parts.Skip(i).ToArray();
                    break;
                }
                dir.Append(@"\" + parts[i]);
            }

            var dirInfo = new DirectoryInfo(dir.ToString());
            bool isValid = dirInfo.Exists;
            if (isValid)
            {
                // loop through everything in the longest resolvable path up until the second to last element
                // if we cannot descend to the file on the very last iteration, we know the file doesn't exist
                for (int i = 0; i < parts.Length - 1 && isValid; i++)
                {
                    // Each level must match a child directory; the loop stops at the first level
                    // with no match, leaving isValid false.
                    isValid = false;
                    foreach (DirectoryInfo child in dirInfo.GetDirectories())
                    {
                        // Names are compared ignoring case, as the file system does.
                        if (string.Equals(child.Name, parts[i], StringComparison.OrdinalIgnoreCase))
                        {
                            dirInfo = child;
                            isValid = true;
                            break;
                        }
                    }
                }

                if (isValid) // so far so good, just need to make sure the last element is a containe file
                {
                    isValid = false;
                    // Only the final name is compared, and only against files of the resolved
                    // folder, not its subfolders.
                    foreach (FileInfo child in dirInfo.GetFiles())
                    {
                        if (string.Equals(child.Name, parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the full path of the cache PNG itself. Directory.CreateDirectory runs on every
        /// call and does nothing when the folder already exists.
        /// </summary>
        public static string getThumbnailParentLocation(string path)
        {
            string rootThumbnailDir = Constants.GetThumbnailDirectory();
            Directory.CreateDirectory(rootThumbnailDir);
            // The hex SHA-256 of the full path, so files of the same folder (or of folders of
            // the same name) get different names.
            string uniqueName;
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 yields 32 bytes, so the name is 64 uppercase hex characters plus .png.
                // The same path string always maps to the same file, while spellings of a path
                // that differ in case get different names.
                uniqueName = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(path))).Replace("-", "") + ".png";
            }
            string thumbnailPath = Path.Combine(rootThumbnailDir, uniqueName);
            return thumbnailPath;
        }
    }

    /// <summary>
    /// Filled by the worker. bitMap stays null when canceled or error is set, and both flags can be
    /// set together. thumbnailId is whatever ThumbnailCache.GetThumbnail writes to its out
    /// parameter.
    /// </summary>
    public class ThumbnailQueueEventArgs : EventArgs
    {
        public Bitmap bitMap;
        public byte[] thumbnailId;
        public bool canceled;
        public bool error;
    }

    
    public class ThumbnailQueueItem
    {
        public string fileLocation;
        public int thumbnailSize;
        public CancellationToken cs;

        public delegate void ThumbnailLoadedEventHandler(object sender, EventArgs e);
        public event ThumbnailLoadedEventHandler thumbnailLoaded;
        

        /// <summary>
        /// The event is assigned rather than added from the argument, so each item starts with
        /// exactly that one handler.
        /// </summary>
        public ThumbnailQueueItem(string fileLocation, int thumbnailSize, ThumbnailLoadedEventHandler thumbnailLoaded, CancellationToken cs)
        {
            this.fileLocation = fileLocation;
            this.thumbnailSize = thumbnailSize;
            this.thumbnailLoaded = thumbnailLoaded;
            this.cs = cs;
        }

        public void OnThumbnailLoaded(ThumbnailQueueEventArgs e)
        {
            // Copying the delegate keeps the null check and the call on the same snapshot of
            // subscribers.
            ThumbnailLoadedEventHandler handler = this.thumbnailLoaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>
    /// Single consumer over a ConcurrentQueue: GetThumbnail may be called from any thread, while
    /// every item is handled on the one BackgroundWorker thread in FIFO order.
    /// </summary>
    public class ThumbnailQueueWorker
    {
        private static ILog m_log = LogManager.GetLogger(typeof(ThumbnailQueueWorker));
        private ConcurrentQueue<ThumbnailQueueItem> mThumbnailsToLoad = new ConcurrentQueue<ThumbnailQueueItem>();
        private ManualResetEventSlim mNewItemAdded = new ManualResetEventSlim(false);
        private BackgroundWorker mBackgroundWorker = new BackgroundWorker();

        public ThumbnailQueueWorker()
        {
            Init();
        }

        /// <summary>
        /// Requests cancellation and then wakes the loop, so a worker blocked in Wait sees
        /// CancellationPending and reports every item still queued as canceled before it exits.
        /// </summary>
        ~ThumbnailQueueWorker()
        {
            mBackgroundWorker.CancelAsync();
            mNewItemAdded.Set();
        }

        public void GetThumbnail(ThumbnailQueueItem thumbnailQueueItem)
        {
            if (thumbnailQueueItem != null)
            {
                // Null items are ignored, and Set after Enqueue wakes the worker if it is waiting.
                mThumbnailsToLoad.Enqueue(thumbnailQueueItem);
                mNewItemAdded.Set();
            }
        }

        private void Init()
        {
            mBackgroundWorker.WorkerReportsProgress = false;
            mBackgroundWorker.WorkerSupportsCancellation = true;
            mBackgroundWorker.DoWork += mBackgroundWorker_DoWork;
            mBackgroundWorker.RunWorkerAsync(mBackgroundWorker);
        }

        // worker thread of work
        private void mBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker bw = sender as BackgroundWorker;

            while (true)
            {
                if (bw.CancellationPending)
                {
                    e.Cancel = true;
                    // Clean up the loading queue.
                    ThumbnailQueueItem t;
                    while (mThumbnailsToLoad.TryDequeue(out t))
                    {
                        ThumbnailQueueEventArgs args = new ThumbnailQueueEventArgs();
                        args.canceled = true;
                        t.OnThumbnailLoaded(args);
                    }
                    break;
                }
                // Reset comes before TryDequeue. An item enqueued after this point also calls Set,
                // so Wait returns at once, and one enqueued before it is already visible to
                // TryDequeue. Either way no request is left unnoticed.
                mNewItemAdded.Reset();
                ThumbnailQueueItem item;
                if (mThumbnailsToLoad.TryDequeue(out item))
                {
                    string loc = item.fileLocation;
                    ThumbnailQueueEventArgs args = new ThumbnailQueueEventArgs();
                    bool loadThumbnail = true;
                    // An empty path is an error and a canceled token is a cancellation, and either
                    // one skips loading. The token is checked only here, so a cancel during
                    // loading does not stop it.
                    if (String.IsNullOrEmpty(loc))
                    {
                        args.error = true;
                        loadThumbnail = false;
                    }
                    if (item.cs.IsCancellationRequested)
                    {
                        args.canceled = true;
                        loadThumbnail = false;
                    }
                    if (loadThumbnail)
                    {
                        try
                        {
                            args.bitMap = ThumbnailCache.GetThumbnail(loc, out args.thumbnailId, item.thumbnailSize);
                        }
                        catch (Exception ex)
                        {
                            m_log.Error("Failed to load thumbnail for " + loc, ex);
                            args.error = true;
                        }

                    }
                    // Handler exceptions are logged and swallowed, so one failing subscriber does
                    // not end the loop for every later request.
                    try
                    {
                        item.OnThumbnailLoaded(args);
                    }
                    catch (Exception ex)
                    {
                        m_log.Error("Failed to send thumbnail loaded event args for " + loc, ex);
                    }

                }
                else
                {
                    // Blocks until GetThumbnail or the finalizer calls Set; the loop then
                    // re-checks cancellation and the queue.
                    mNewItemAdded.Wait();
                }
            }
        }

    }
}
