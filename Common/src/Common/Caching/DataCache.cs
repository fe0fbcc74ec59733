/*
 * Caches downloaded files on disk, one file per URL, in a named folder under the device cache
 * directory. A URL maps to a file name made from its MD5 hash plus its lower-cased extension, so
 * the same URL always finds the same file. Reads, writes and deletes lock on the interned path
 * string, so threads touching the same file take turns. Downloads use either a callback-based
 * client or an awaitable HttpClient. The awaitable GetOrDownload fetches only the missing URLs,
 * while the callback form downloads the whole list again if any one is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Utilities;
using Calbedex.Shared.Util;

namespace Common.Caching
{
    public class DataCache
    {
        #region Singleton
        /// <summary>
        /// Created on first access inside the lock, so concurrent callers share one instance named
        /// DataCache.
        /// </summary>
        private static DataCache _instance;
        private static readonly object locker = new object();
        /// <summary>
        /// Gets the shared instance of the data cache.
        /// </summary>
        /// <value>The instance.</value>
        public static DataCache Instance
        {
            get
            {
                lock (locker)
                    return _instance ?? (_instance = new DataCache("DataCache"));
            }
        }
        #endregion

        protected IFileSystem FS = DependencyServiceFactory.FileSystem;
        protected string Name { get; set; }

        /// <summary>
        /// Recomputed on every access from the file system's cache folder and Name.
        /// </summary>
        protected string Folder
        {
            get
            {
                return Path.Combine(FS.CacheFolderPath, Name);
            }
        }

        private readonly SimpleHttpClient httpClient = new SimpleHttpClient();
        private readonly HttpClient newHttpClient = new HttpClient();

        /// <summary>
        /// Two caches created with the same name share one folder and its files.
        /// </summary>
        public DataCache(string name)
        {
            Name = name;

            if (!FS.DirectoryExists(Folder))
                FS.CreateDirectory(Folder);
        }

        /// <summary>
        /// Gets a cached object.
        /// Before use - call Contains(key) to make sure the cache contains the key
        /// </summary>
        /// <returns>The <see cref="System.Byte[]/>.</returns>
        /// <param name="url">The url.</param>
        public byte[] Get(string url)
        {
            // Returns null when no file exists for the URL.
            string path = GetLocalFilePath(url);
            if (FS.FileExists(path))
            {
                // Interned strings give every equal path the same lock object, so Get, Add and
                // Remove for one URL exclude each other.
                lock (string.Intern(path))
                {
                    try
                    {
                        return FS.ReadAllBytes(path);
                    }
                    catch (IOException e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
                    {
                        return null;
                    }
                }
            }
            return null;
        }

        public bool Contains(string url)
        {
            return FS.FileExists(GetLocalFilePath(url));
        }

        public void Add(string url, byte[] data)
        {
            string localFilePath = GetLocalFilePath(url);
            lock (string.Intern(localFilePath))
            {
                FS.WriteAllBytes(localFilePath, data);
            }
        }

        public void Add(string url, Stream data)
        {
            string localFilePath = GetLocalFilePath(url);
            lock (string.Intern(localFilePath))
            {
                FS.WriteStream(localFilePath, data);
            }
        }

        public void Remove(string url)
        {
            var localFilePath = GetLocalFilePath(url);
            if (FS.FileExists(localFilePath))
            {
                lock (string.Intern(localFilePath))
                {
                    FS.DeleteFile(localFilePath);
                }
            }
        }

        public void RemoveAll()
        {
            try
            {
                // Recreating the folder leaves it empty and ready for new writes; an exception
                // from either step is ignored.
                FS.DeleteDirectory(Folder, true);
                FS.CreateDirectory(Folder);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Calls the native download, which is somewhat messy, AND saves to cache
        /// Returns local path to cached file
        /// </summary>
        /// <param name="url">The url.</param>
        /// <param name="callback">Callback.</param>
        public void DownloadAndAdd(string url, Action<Exception, string> error, Action<List<StreamResult>> callback)
        {
            // Wraps the single URL in a list and adapts the error callback so it also receives the
            // URL.
            var urls = new List<string> { url };
            DownloadAndAdd(urls, e => error?.Invoke(e, url), callback);
        }

        public void DownloadAndAdd(List<string> urls, Action<Exception> error, Action<List<StreamResult>> callback)
        {
            // The callback receives one stream per URL in the same order; each stream is copied to
            // bytes, written to its hashed path and returned with that path.
            httpClient.DownloadMemoryAsync(urls, true, new System.Action<MemoryStream[]>((streams) =>
            {
                var results = new List<StreamResult>();
                for (int i = 0; i < urls.Count; i++)
                {
                    var s = urls[i];
                    // Index i pairs urls[i] with streams[i], so both must have the same length.
                    var bytes = streams[i].ToArray();
                    var path = GetLocalFilePath(s);
                    Add(s, bytes);
                    results.Add(new StreamResult(path, s, streams[i]));
                }
                callback.Invoke(results);
            }), error);
        }

        public async Task<List<StreamResult>> DownloadAndAddAsync(List<string> urls)
        {
            var output = new List<StreamResult>();
            // A null list gives an empty result. All URLs download in parallel, and any failure
            // makes the awaited WhenAll throw.
            if (urls == null)
                return output;
            await Task.WhenAll(urls.Select(async url =>
            {
                var bytes = await newHttpClient.GetByteArrayAsync(url);
                var path = GetLocalFilePath(url);
                Add(url, bytes);
                // The lambdas can finish on different threads, so appends to the shared list are
                // locked; results follow completion order, not input order.
                lock (output)
                {
                    output.Add(new StreamResult(path, url, new MemoryStream(bytes)));
                }
            }));
            return output;
        }

        public async Task<List<StreamResult>> GetOrDownload(List<string> urls)
        {
            var output = new List<StreamResult>();
            var urlsToDownload = new List<string>();
            // Null or blank URLs are skipped and get no result entry.
            foreach (var url in urls)
            {
                if (!string.IsNullOrWhiteSpace(url))
                {
                    var cachedBytes = Get(url);
                    if (cachedBytes == null)
                    {
                        urlsToDownload.Add(url);
                    }
                    else
                    {
                        var path = GetLocalFilePath(url);
                        // Cached results come first and downloaded ones after; for example, with A
                        // cached and B not, the output is A, then B.
                        output.Add(new StreamResult(path, url, new MemoryStream(cachedBytes)));
                    }
                }
            }

            // Called even with an empty list, which gives an empty result.
            var downloaded = await DownloadAndAddAsync(urlsToDownload);
            output.AddRange(downloaded);
            return output;
        }

        public void GetOrDownload(List<string> urls, Action<Exception> error, Action<List<StreamResult>> callback)
        {
            // A null list takes the download branch, and a single missing file makes every URL
            // download again.
            var alreadyCached = urls?.Select(Get).ToList();
            if (alreadyCached == null || alreadyCached.Any(x => x == null))
            {
                DownloadAndAdd(urls, error, callback);
            }
            else
            {
                var output = new List<StreamResult>();
                for (int i = 0; i < urls.Count; i++)
                {
                    var path = GetLocalFilePath(urls[i]);
                    output.Add(new StreamResult(path, urls[i], new MemoryStream(alreadyCached[i])));
                }
                callback.Invoke(output);
            }
        }

        public void GetOrDownload(string url, Action<Exception> error, Action<StreamResult> callback)
        {
            // The callback gets the first result, which belongs to the single URL passed in.
            GetOrDownload(new List<string> { url }, error, r => callback.Invoke(r.First()));
        }

        public async Task<StreamResult> GetOrDownload(string url)
        {
            // FirstOrDefault gives null for a blank URL, because blank URLs produce no results.
            return (await GetOrDownload(new List<string> { url })).FirstOrDefault();
        }

        /// <summary>
        /// Keeps the keepNumberOfFiles most recently accessed files and deletes the rest; for
        /// example, with 10 files and a value of 3, the 7 least recently accessed are deleted, and
        /// 0 deletes all.
        /// </summary>
        public void Clean(int keepNumberOfFiles)
        {
            var files = FS.GetDirectoryFiles(Folder)
                          .OrderByDescending(x => FS.FileAccessTime(x))
                          .Skip(keepNumberOfFiles);

            foreach (var fileName in files)
            {
                FS.DeleteFile(fileName);
            }
        }

        /// <summary>
        /// Will get the local path for the given file. Does not guarantee the item is actually cached - use Contains() to check for that
        /// </summary>
        /// <returns>The local file path.</returns>
        /// <param name="url">URL.</param>
        public string GetLocalFilePath(string url)
        {
            var fileName = GetLocalFilename(url);
            var localFilePath = Path.Combine(Folder, fileName);
            return localFilePath;
        }

        /// <summary>
        /// For example, a URL ending in Photo.JPG maps to the sanitized hash followed by .jpg, and
        /// a URL with no extension gets the bare hash.
        /// </summary>
        protected string GetLocalFilename(string url)
        {
            var hash = Utilities.Utilities.SanitizePath(DependencyServiceFactory.AppUtils.HashMD5(url));
            var extension = Path.GetExtension(url)?.ToLower();
            return hash + extension;
        }

        /// <summary>
        /// GetBytes needs Stream, but results from DownloadAndAddAsync have none, so read those
        /// through LocalPath.
        /// </summary>
        public class StreamResult
        {
            public StreamResult(string localPath, string url, MemoryStream stream)
            {
                LocalPath = localPath;
                Url = url;
                Stream = stream;
            }

            public string Url { get; set; }

            public MemoryStream Stream { get; set; }

            /// <summary>
            /// Absolute path to local file
            /// </summary>
            public string LocalPath { get; set; }

            public byte[] GetBytes()
            {
                // ToArray copies the whole buffer, whatever the stream's position.
                return Stream.ToArray();
            }
        }
    }
}
