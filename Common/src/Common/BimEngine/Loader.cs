/*
 * Keeps an offline on-disk cache of a building's 3D models, element filters, optional shading map
 * and optional element properties, and loads it back as SlimNode lists. Download chains three
 * proxy calls (building by base ID, its 3D model list, the site's base filter). It then fetches
 * every piece in parallel, waits on one ManualResetEvent per piece, prunes unused files and writes
 * models.xml to describe the result. IsReady reads that models.xml to decide whether a complete
 * cache exists, and can check the server in the background for a newer version. Load reads
 * models.xml again and shifts each model's node IDs and positions so all models share one ID space
 * and one origin, while a DownloadProcess shared per base building lets RequestAbort silence a
 * running download.
 */
using BIMProxy;
using Common.DependencyServices;
using Common.Utilities;
using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Util;
using Calbedex.Shared.Xml;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Common.BimEngine
{
    /// <summary>
    /// All members are static; the cache layout is CacheFolderPath/b3d/&lt;base building id&gt;/,
    /// holding models.xml, model files named by hash, &lt;filter id&gt;.map files, an optional .dds
    /// map and an optional ...props directory.
    /// </summary>
    public class Loader
    {
        //using this so we can cancel the download process
        protected static ConcurrentDictionary<int, DownloadProcess> Downloads = new ConcurrentDictionary<int, DownloadProcess>();
        /// <summary>
        /// One instance per base building ID, reused by every Download call for that building;
        /// callbacks compare AbortRequested against their own start time, while Aborted compares it
        /// against the Started time of the download that currently holds the lock.
        /// </summary>
        protected class DownloadProcess
        {
            public DateTime Started;
            /// <summary>
            /// Example: an abort requested at time t1 followed by a new Download at a later time t2
            /// sets Started to t2, so Aborted is false again and the new download proceeds.
            /// </summary>
            public bool Aborted { get { return AbortRequested > Started; } }
            /// <summary>
            /// MinValue means no abort has been requested, so Aborted starts out false.
            /// </summary>
            public DateTime AbortRequested = DateTime.MinValue;
            public DateTime Stopped = DateTime.MaxValue;
        }

        /// <summary>
        /// Returns true when models.xml exists, every listed model has its files according to
        /// HasFiles, and any recorded elements directory still exists; any exception, such as an
        /// unparsable models.xml, yields false. The return value does not wait for the server
        /// checks started below.
        /// </summary>
        public static bool IsReady(ProxyClient client, int basebuildingid, Action updateAvailable = null)
        {
            try
            {
                string buildingpath;
                IFileSystem fs = DependencyServiceFactory.FileSystem;
                string hpath;
                GetBasePaths(basebuildingid, out hpath, out buildingpath);

                string mpath = Path.Combine(buildingpath, "models.xml");
                if (!fs.FileExists(mpath))
                    return false;

                Serializer ser = new Serializer();
                OfflineData od = ser.Deserialize<OfflineData>(XElement.Parse(fs.ReadAllText(mpath)));
                foreach(ModelData m in od.Models)
                {
                    if (!HasFiles(m.GetPath(buildingpath, "")))
                        return false;
                }
                // An empty ElementsDirName means properties were not downloaded, which does not
                // make the cache incomplete.
                if (!string.IsNullOrWhiteSpace(od.ElementsDirName))
                {
                    if (!fs.DirectoryExists(od.ElementsDirName))
                        return false;
                }

                // Three independent server checks run in the background, and any difference one of
                // them finds from the cached state calls updateAvailable. Their error callbacks
                // are empty, so a failed check simply reports nothing.
                if (updateAvailable != null)
                {
                    // The sent flag lets the first detected difference fire the callback, and
                    // later detections skip it.
                    bool sent = false;
                    Action sendUpdateAvailable = () =>
                    {
                        if (!sent)
                        {
                            sent = true;
                            updateAvailable();
                        }
                    };
                    // A different building ID for the same base building means the server holds a
                    // newer building revision than the one recorded in models.xml.
                    client.BeginBuildingGetByBaseID(basebuildingid, true, (ex, ret) => { }, b =>
                    {
                        lock (od)
                            if (b.ID != od.BuildingID)
                                sendUpdateAvailable();
                    });
                    client.BeginSiteRightsGet((ex, ret) => { }, sr =>
                    {
                        // Compares the site's current base filter hash with the hash stored when
                        // the cache was downloaded.
                        ElementFilter.GetBaseFilter(client, sr.SiteID, null, hash =>
                        {
                            if (hash != od.BaseFilterHash)
                                sendUpdateAvailable();
                        });
                    });
                    // Cached filters are the .map files in the building folder whose names are
                    // positive integers; e.g. files 3.map and 7.map give {3, 7}, and any other set
                    // of online IDs counts as an update.
                    ElementFilter.GetOnlineFilterIDs(client, basebuildingid, newids =>
                    {
                        if (newids != null)
                        {
                            lock (od)
                            {
                                HashSet<int> lids = new HashSet<int>();
                                foreach (string file in DependencyServiceFactory.FileSystem.GetDirectoryFiles(buildingpath, false))
                                    if (Path.GetExtension(file) == ".map")
                                    {
                                        int i;
                                        if (int.TryParse(Path.GetFileNameWithoutExtension(file), out i) && i > 0)
                                            lids.Add(i);
                                    }
                                if (!lids.SetEquals(newids))
                                    sendUpdateAvailable();
                            }
                        }
                    });
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Serialized as models.xml by Download and read back by IsReady and Load; MaxID is the
        /// total ID range across all models, and RenderOffset is the offset of the first model
        /// after sorting.
        /// </summary>
        protected class OfflineData
        {
            public int MaxID;
            public long DiskSpace;
            public int BuildingID;
            public MyDouble3 RenderOffset;
            public List<ModelData> Models;
            public List<ViewElementFilter> Filters;
            public SDFData SDFData;
            [DataMember(IsRequired = false)] public string BaseFilterHash;
            [DataMember(IsRequired = false)] public string ElementsDirName;
        }
        /// <summary>
        /// One downloaded model; FileName is the hashed base name without extension, relative to
        /// the building folder.
        /// </summary>
        protected class ModelData
        {
            public int MaxID;
            public int IDOffset;
            public int ModelBaseID;
            public string FileName;
            public MyDouble3 Offset;
            public long DiskSpace;
            public string GetPath(string buildingpath, string ext)
            {
                return Path.Combine(buildingpath, FileName + ext);
            }
        }
        protected class MyDouble3
        {
            public MyDouble3() { }
            public MyDouble3(Double3 d)
            {
                X = d.X; Y = d.Y; Z = d.Z;
            }
            public double X, Y, Z;
            public Double3 ToDouble3()
            {
                return new Double3() { X = X, Y = Y, Z = Z };
            }
        }
        /// <summary>
        /// Filename is relative to the building folder; World2Map holds the matrix values read from
        /// shading.xml.
        /// </summary>
        public class SDFData
        {
            public string Filename;
            public List<double> World2Map;
        }

        /// <summary>
        /// A model counts as present when its .xml exists together with either one .bin or all
        /// three of .b00, .b01 and .b02; basefilename carries no extension.
        /// </summary>
        protected static bool HasFiles(string basefilename)
        {
            IFileSystem fs = DependencyServiceFactory.FileSystem;
            fs.GetDirectoryFiles(Path.GetDirectoryName(basefilename), false);

            if (!fs.FileExists(basefilename + ".xml"))
                return false;

            return fs.FileExists(basefilename + ".bin") || (fs.FileExists(basefilename + ".b00") && fs.FileExists(basefilename + ".b01") && fs.FileExists(basefilename + ".b02"));
        }
        /// <summary>
        /// Stamps an abort with the current time, which affects only downloads started before that
        /// moment; nothing happens when no download has been started for the building.
        /// </summary>
        public static void RequestAbort(int basebuildingid)
        {
            DownloadProcess dp;
            if (Downloads.TryGetValue(basebuildingid, out dp))
                dp.AbortRequested = DateTime.Now;
        }
        /// <summary>
        /// Downloads or refreshes the cache for one base building and reports through success or
        /// err, staying silent when an abort was requested after this call started. progress
        /// receives (done, total) in megabytes when the models' DC3Size sum is at least 1 MiB,
        /// otherwise in model counts.
        /// </summary>
        public static void Download(ProxyClient client,
            int siteid,
            int basebuildingid,
            bool deleteOthers,
            bool downloadproperties,
            Action success,
            Action<string> err,
            Action<int, int> progress = null)
        {
            DownloadProcess dp;
            DateTime started = DateTime.Now;
            // The DownloadProcess for this building is shared with earlier and later calls; its
            // Started is replaced only once this call holds the lock below.
            if (!Downloads.TryGetValue(basebuildingid, out dp))
                Downloads[basebuildingid] = dp = new DownloadProcess() { Started = started };


            client.BeginBuildingGetByBaseID(basebuildingid, true, (ex, xe) =>
            {
                // Errors from the proxy chain are passed on only if no abort was requested after
                // this call began.
                if (dp.AbortRequested < started)
                    err(ex.Message);
            }, baseresponse =>
            {
                client.BeginBuildingGet3D(baseresponse.ID, true, (ex, xe) =>
                    {
                        if (dp.AbortRequested < started)
                            err(ex.Message);
                    }, (response) =>
                {
                    ElementFilter.GetBaseFilter(client, siteid, (ex, xe) =>
                    {
                        if (dp.AbortRequested < started)
                            err(ex.Message);
                    }, basefilterhash =>
                    {
                        // An abort requested after this call began ends it here without invoking
                        // either callback.
                        if (dp.AbortRequested > started)
                            return; //just do nothing cus we've been overridden

                        // A building still being processed on the server is reported as an error
                        // instead of being cached partially.
                        if (!response.Ready)
                        {
                            err("Building is being reprocessed, try again soon");
                            return;
                        }
                        bool aborted = false;
                        try
                        {
                            string buildingpath;

                            // result becomes models.xml: the callbacks below fill Models, Filters,
                            // SDFData and ElementsDirName concurrently, and MaxID, DiskSpace and
                            // RenderOffset are computed after all downloads finish.
                            OfflineData result = new OfflineData()
                            {
                                BuildingID = baseresponse.ID,
                                MaxID = 0,
                                DiskSpace = 0,
                                RenderOffset = new MyDouble3(Double3.Zero),
                                Models = new List<ModelData>(),
                                BaseFilterHash = basefilterhash,
                                ElementsDirName = null,
                            };

                            // errmsg is shared by every callback, so the last failure written
                            // wins, and once it is set no further model files are downloaded.
                            string errmsg = null;

                            SimpleHttpClient http = new SimpleHttpClient();
                            string hpath;
                            GetBasePaths(baseresponse.BaseID, out hpath, out buildingpath);
                            // One event per asynchronous piece (filters, optional properties, SDF,
                            // each model); all are added on this thread before the wait loop, and
                            // each branch must Set its event or the wait below never ends.
                            List<ManualResetEvent> mres = new List<ManualResetEvent>();

                            // Holding dp serializes downloads of the same building: a second
                            // Download waits here until the first has finished, then claims dp
                            // with its own start time.
                            lock (dp)
                            {
                                dp.Started = started;
                                ManualResetEvent filtermre = new ManualResetEvent(false);
                                mres.Add(filtermre);
                                // A filter preload failure fails the whole download, unlike SDF
                                // and properties failures, which DownloadSDF and
                                // DownloadProperties ignore.
                                ElementFilter.Preload(client, basebuildingid, basefilterhash, filters =>
                                {
                                    result.Filters = filters;
                                    filtermre.Set();
                                }, e =>
                                {
                                    errmsg = e;
                                    filtermre.Set();
                                });

                                // Example: models of 3 MiB and 2 MiB sum to 5242880 bytes, so
                                // totalmbytes is 5 and progress reports megabytes; if all sizes
                                // sum to less than 1 MiB, totalmbytes is 0 and progress reports
                                // models done out of the model count.
                                int donemodels = 0, totalmodels = response.Models.Count,
                                    totalmbytes = response.Models.Count > 0 ? (response.Models.Sum(x => x.DC3Size) / 1024 / 1024) : 0;
                                long donebytes = 0;

                                // Progress is no longer reported once the download is aborted.
                                Action progress2 = () =>
                                {
                                    if (!dp.Aborted)
                                        if (progress != null)
                                            progress(totalmbytes > 0 ? (int)(donebytes / 1024 / 1024) : donemodels,
                                                totalmbytes > 0 ? totalmbytes : totalmodels);
                                };

                                // Element properties are fetched only on request; otherwise
                                // ElementsDirName stays null and the cleanup below deletes files
                                // left from an earlier properties download.
                                if (downloadproperties)
                                {
                                    DownloadProperties(http, baseresponse.CachePath.HTTPSify(), buildingpath, result, mres, ref errmsg);
                                }
                                DownloadSDF(http, baseresponse.CachePath.HTTPSify(), buildingpath, result, mres, ref errmsg);

                                // The largest models are requested first; arrival order does not
                                // matter because result.Models is sorted by ModelBaseID
                                // afterwards.
                                foreach (var bm3d in response.Models.OrderByDescending(x => x.DC3Size))
                                {
                                    // After an abort no further model requests are started, but
                                    // events already registered are still awaited.
                                    if (dp.Aborted)
                                        break;

                                    ManualResetEvent mre = new ManualResetEvent(false);
                                    mres.Add(mre);
                                    http.DownloadStreamAsync(bm3d.Path.HTTPSify(),
                                        (stream) =>
                                        {
                                            // The first response is a small XML descriptor whose
                                            // root attributes give the model's ID range, its
                                            // offset, the actual model URL and a cache version.
                                            XDocument xd = XDocument.Load(stream);
                                            int maxid = int.Parse(xd.Root.Attribute("MaxID").Value);
                                            int polycount = int.Parse(xd.Root.Attribute("PolyCount").Value);
                                            Double3 offset = Double3.Parse(xd.Root.Attribute("Offset").Value);
                                            string modelpath = xd.Root.Attribute("Model").Value;
                                            string cacheversion = xd.Root.Attribute("CacheVersion").Value;

                                            modelpath = modelpath.HTTPSify();

                                            // The local base name is the MD5 of the model URL plus
                                            // the cache version, so a new cache version on the
                                            // server produces a new file name, and the cleanup
                                            // below removes the stale files.
                                            string basefilename = DependencyServiceFactory
                                                .AppUtils.HashMD5(modelpath + cacheversion).SanitizePath().ToLower();
                                            string file = Path.Combine(buildingpath, basefilename);
                                            ModelData md = new ModelData()
                                            {
                                                FileName = Path.GetFileName(file),
                                                Offset = new MyDouble3(offset),
                                                MaxID = maxid,
                                                ModelBaseID = bm3d.BaseModelID,
                                                DiskSpace = 0
                                            };
                                            // Callbacks may run concurrently, so additions to the
                                            // shared list are made under a lock.
                                            lock (result)
                                                result.Models.Add(md);


                                            // Only missing models are downloaded; a model already
                                            // complete on disk, and any model after an abort or an
                                            // earlier error, is counted as done immediately in the
                                            // else branch.
                                            if (!dp.Aborted && errmsg == null && !HasFiles(file))
                                            {
                                                progress2.Invoke();
                                                // This callback returns without setting mre; the
                                                // nested download's success or error callback sets
                                                // it instead.
                                                http.DownloadStreamAsync(modelpath,
                                                    (dc3stream) =>
                                                    {
                                                        string tempdc3 = file + ".dc3";
                                                        try
                                                        {
                                                            // Files whose names contain the base name, such as
                                                            // partial .xml or .b00 files from an earlier
                                                            // attempt, are removed before writing.
                                                            foreach (string s in DependencyServiceFactory.FileSystem.GetDirectoryFiles(buildingpath, false).Where(
                                                                x => x.ToLower().Contains(basefilename)))
                                                                DependencyServiceFactory.FileSystem.DeleteFile(s);
                                                            // donebytes is passed by reference so the write can
                                                            // advance the byte count that progress2 reports.
                                                            DependencyServiceFactory.FileSystem.WriteStream(tempdc3, dc3stream, ref donebytes);
                                                            // The compressed .dc3 is unpacked under the base
                                                            // name, producing the files that HasFiles checks.
                                                            SlimNode.Unpack(tempdc3, file);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // Removing the .xml makes HasFiles report the model
                                                            // as missing, so a half-written unpack is not taken
                                                            // as complete.
                                                            try { DependencyServiceFactory.FileSystem.DeleteFile(file + ".xml"); } catch (Exception) { }
                                                            throw new SimpleHttpClient.DownloadFailureAllowRetryException(ex.Message);
                                                        }
                                                        finally
                                                        {
                                                            // The temporary .dc3 is removed whether unpacking
                                                            // succeeded or failed.
                                                            try { DependencyServiceFactory.FileSystem.DeleteFile(tempdc3); } catch (Exception) { }
                                                        }

                                                        mre.Set();
                                                        Interlocked.Add(ref donemodels, 1);
                                                        progress2.Invoke();
                                                    },
                                                    (ex) =>
                                                    {
                                                        errmsg = ex.Message;
                                                        mre.Set();
                                                    }, 3);
                                                return;
                                            }
                                            else
                                            {
                                                mre.Set();
                                                // A skipped model adds its full DC3Size so the
                                                // megabyte progress still reaches the total.
                                                Interlocked.Add(ref donebytes, bm3d.DC3Size); Interlocked.Add(ref donemodels, 1);
                                                progress2.Invoke();
                                            }
                                        },
                                        (ex) =>
                                        {
                                            errmsg = ex.Message;
                                            mre.Set();
                                        }, 3);
                                }

                                // Waits for each event in turn, reporting progress again every
                                // second while waiting.
                                foreach (var m in mres)
                                    while (!m.WaitOne(1000))
                                        progress2.Invoke();

                                // Read while still holding dp so the outcome reflects this call's
                                // Started time.
                                aborted = dp.Aborted;
                            }
                            GC.Collect();
                            GC.WaitForPendingFinalizers();
                            // An aborted download reports neither success nor err and writes no
                            // models.xml.
                            if (!aborted)
                            {
                                if (errmsg != null)
                                {
                                    err(errmsg);
                                }
                                else
                                {
                                    // Sorting by ModelBaseID fixes the order that Load uses for ID
                                    // offsets and makes the first model's offset the render
                                    // origin.
                                    result.Models.Sort((x, y) =>
                                    {
                                        return x.ModelBaseID.CompareTo(y.ModelBaseID);
                                    });
                                    if (result.Models.Count > 0)
                                        result.RenderOffset = result.Models[0].Offset;
                                    HashSet<string> usedfiles = new HashSet<string>();
                                    foreach (var m in result.Models)
                                    {
                                        usedfiles.Add(m.FileName);
                                        // Each model reserves MaxID + 64 IDs, matching the
                                        // idoffset steps in Load; e.g. models with MaxID 100 and
                                        // 50 get offsets 0 and 164 and a total MaxID of 278.
                                        result.MaxID += m.MaxID + 64;
                                        result.DiskSpace += m.DiskSpace;
                                    }
                                    foreach (ViewElementFilter f in result.Filters)
                                        usedfiles.Add(Path.GetFileNameWithoutExtension(GetFilterPath(f.BaseBuildingID, f.ID)));
                                    if (result.SDFData != null)
                                        usedfiles.Add(Path.GetFileNameWithoutExtension(result.SDFData.Filename));
                                    if (result.ElementsDirName != null)
                                        foreach (string s in DependencyServiceFactory.FileSystem.GetDirectoryFiles(result.ElementsDirName, false))
                                            usedfiles.Add(Path.GetFileNameWithoutExtension(s));
                                    // Any file in the building folder or its subfolders whose name
                                    // without extension is not in usedfiles is deleted, which
                                    // drops models, filters and maps that are no longer
                                    // referenced; models.xml itself is rewritten just below.
                                    foreach (string subfile in DependencyServiceFactory.FileSystem.GetDirectoryFiles(buildingpath, true))
                                        if (!usedfiles.Contains(Path.GetFileNameWithoutExtension(subfile)))
                                            DependencyServiceFactory.FileSystem.DeleteFile(subfile);

                                    if (deleteOthers)
                                    {
                                        // Every other building folder under the b3d root is
                                        // removed, comparing paths without regard to case.
                                        foreach (string dir in DependencyServiceFactory.FileSystem.GetDirectories(hpath))
                                            if (dir.ToLower() != buildingpath.ToLower())
                                                DependencyServiceFactory.FileSystem.DeleteDirectory(dir, true);
                                    }

                                    // models.xml is written only after the files it lists are in
                                    // place.
                                    DependencyServiceFactory.FileSystem.WriteAllText(Path.Combine(buildingpath, "models.xml"), new Serializer().Serialize(result).ToString());

                                    success();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions after an abort are swallowed, just like the abort itself.
                            if (!aborted)
                                err(ex.Message);
                        }
                    });
                    return;
                });
            });
        }

        /// <summary>
        /// Result of Load: nodes carrying per-model ID offsets, the shared render offset, and the
        /// SDF transform and file name only when the map file exists.
        /// </summary>
        public class LoadedModelData
        {
            public List<SlimNode> Nodes;
            public Double3 RenderOffset;
            public List<ViewElementFilter> Filters;
            public int MaxID;
            public Double4x4 World2SDF;
            public string SDFFileName;
            public string ElementsDirName;
        }
        /// <summary>
        /// Runs on a thread-pool task and invokes success or err on that task's thread. It expects
        /// a models.xml written by Download; a missing file ends in err.
        /// </summary>
        public static void Load(int basebuildingid, Action<LoadedModelData> success, Action<string> err)
        {
            Task.Run(() =>
            {
                try
                {
                    string buildingpath;
                    IFileSystem fs = DependencyServiceFactory.FileSystem;
                    string hpath;
                    GetBasePaths(basebuildingid, out hpath, out buildingpath);


                    string mpath = Path.Combine(buildingpath, "models.xml");
                    GetBasePaths(basebuildingid, out hpath, out buildingpath);
                    Serializer ser = new Serializer();
                    OfflineData od = ser.Deserialize<OfflineData>(XElement.Parse(fs.ReadAllText(mpath)));
                    List<SlimNode> nodes = new List<SlimNode>();
                    // idoffset accumulates MaxID + 64 per model in the stored order, the same sum
                    // that Download stored as MaxID.
                    int idoffset = 0;
                    foreach (ModelData m in od.Models)
                    {
                        try
                        {
                            // Positions are made relative to RenderOffset, which Download set to
                            // the first model's offset, so the first model sits at the origin and
                            // the others relative to it.
                            var list = SlimNode.Load(m.GetPath(buildingpath, ".xml"), m.GetPath(buildingpath, ".bin"), m.Offset.ToDouble3() - od.RenderOffset.ToDouble3());
                            foreach (var n in list)
                                n.IDOffset = idoffset;
                            idoffset += m.MaxID + 64;
                            nodes.AddRange(list);
                        }
                        catch (Exception)
                        {
                            // A model that fails to load has its files deleted so that HasFiles
                            // and IsReady report the cache incomplete; the exception is then
                            // rethrown and reaches err.
                            var ifs = DependencyServiceFactory.FileSystem;
                            ifs.DeleteFile(m.GetPath(buildingpath, ".xml"));
                            if (ifs.FileExists(m.GetPath(buildingpath, ".bin")))
                                ifs.DeleteFile(m.GetPath(buildingpath, ".bin"));
                            else
                            {
                                ifs.DeleteFile(m.GetPath(buildingpath, ".b00"));
                                ifs.DeleteFile(m.GetPath(buildingpath, ".b01"));
                                ifs.DeleteFile(m.GetPath(buildingpath, ".b02"));
                            }

                            throw;
                        }
                    }
                    var ret = new LoadedModelData()
                    {
                        Nodes = nodes,
                        RenderOffset = od.RenderOffset.ToDouble3(),
                        Filters = od.Filters,
                        MaxID = od.MaxID,
                    };
                    // The SDF fields are set only when the cached map file is present; otherwise
                    // they keep their default values.
                    if (od.SDFData != null && DependencyServiceFactory.FileSystem.FileExists(Path.Combine(buildingpath, od.SDFData.Filename)))
                    {
                        // Combines a translation by the render offset with the stored world-to-map
                        // matrix built from World2Map.
                        ret.World2SDF = Double4x4.CreateTranslation(ret.RenderOffset) * Double4x4.FromArray(od.SDFData.World2Map.ToArray());
                        ret.SDFFileName = Path.Combine(buildingpath, od.SDFData.Filename);
                    }
                    ret.ElementsDirName = string.IsNullOrWhiteSpace(od.ElementsDirName) ? null : od.ElementsDirName;

                    success(ret);
                }
                catch (Exception ex)
                {
                    err(ex.Message);
                }
            });
        }

        /// <summary>
        /// Filters are cached as &lt;filter id&gt;.map in the building folder; the call also
        /// creates that folder when needed.
        /// </summary>
        public static string GetFilterPath(int basebuildingid, int filterid)
        {
            string hpath;
            string buildingpath;
            GetBasePaths(basebuildingid, out hpath, out buildingpath);

            return Path.Combine(buildingpath, filterid + ".map");
        }

        /// <summary>
        /// Deletes the whole b3d root, including the cache of every building.
        /// </summary>
        public static void DeleteAllCache()
        {
            string hpath;
            string buildingpath;
            //dont actually pass in a buildingid but i happen to know that this will give us the path for all
            GetBasePaths(1, out hpath, out buildingpath);
            try { DependencyServiceFactory.FileSystem.DeleteDirectory(hpath, true); } catch (Exception) { }
        }
        /// <summary>
        /// Builds CacheFolderPath/b3d and CacheFolderPath/b3d/&lt;baseid&gt;, creating either
        /// directory when it is missing, so callers can use the paths at once.
        /// </summary>
        private static void GetBasePaths(int baseid, out string basepath, out string buildingpath)
        {
            basepath = Path.Combine(DependencyServiceFactory.FileSystem.CacheFolderPath, "b3d");
            if (!DependencyServiceFactory.FileSystem.DirectoryExists(basepath))
                DependencyServiceFactory.FileSystem.CreateDirectory(basepath);

            buildingpath = Path.Combine(basepath, baseid.ToString());
            if (!DependencyServiceFactory.FileSystem.DirectoryExists(buildingpath))
                DependencyServiceFactory.FileSystem.CreateDirectory(buildingpath);
        }
        /// <summary>
        /// Fetches shading.xml from the building's cache path and, when it has a Shading/SDF
        /// element with a version above 0, ensures the zipped distance map is cached as a .dds
        /// file. Any failure clears SDFData and sets the event, so a missing map does not fail the
        /// download.
        /// </summary>
        private static void DownloadSDF(SimpleHttpClient http, string cachepath, string buildingpath, OfflineData result, List<ManualResetEvent> mres, ref string errmsg)
        {
            ManualResetEvent mre = new ManualResetEvent(false);
            mres.Add(mre);
            Action<Exception> ignoreErrors = ex =>
            {
                result.SDFData = null;
                mre.Set();
            };

            http.DownloadMemoryAsync(cachepath + "shading.xml", true,
                memory =>
                {
                    XDocument xml = XDocument.Parse(new StreamReader(memory).ReadToEnd());
                    if (xml.Element("Shading") != null &&
                        xml.Element("Shading").Element("SDF") != null)
                    {
                        XElement sdfel = xml.Element("Shading").Element("SDF");
                        int version = int.Parse(sdfel.Attribute("version").Value);
                        // A version of 0 or below, like a missing SDF element, leaves SDFData null
                        // and just sets the event.
                        if (version > 0)
                        {
                            string sdfpath = cachepath + sdfel.Attribute("map").Value;
                            // The cache name hashes the map URL together with the version, so a
                            // new version downloads to a new file and Download's cleanup prunes
                            // the old one.
                            string cachename = Path.Combine(buildingpath, Utilities.Utilities.SanitizePath(DependencyServiceFactory.AppUtils.HashMD5(sdfpath + version)) + ".dds");
                            SDFData ret = new SDFData();
                            // Values are separated by spaces and parsed with the invariant
                            // culture, so decimal points read the same whatever the device locale.
                            ret.World2Map = sdfel.Attribute("world2map").Value.Split(' ').Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToList();
                            ret.Filename = Path.GetFileName(cachename);
                            if (!DependencyServiceFactory.FileSystem.FileExists(cachename))
                                http.DownloadMemoryAsync(sdfpath, true,
                                    zippedmemory =>
                                    {
                                        // The zip's entries are written to cachename, and SDFData
                                        // is assigned only after writing.
                                        using (ZipArchive zipreader = new ZipArchive(zippedmemory, ZipArchiveMode.Read, false))
                                            foreach (var entry in zipreader.Entries)
                                                using (var s = entry.Open())
                                                    DependencyServiceFactory.FileSystem.WriteStream(cachename, s);
                                        result.SDFData = ret;
                                        mre.Set();
                                    }, ignoreErrors);
                            else
                            {
                                result.SDFData = ret;
                                mre.Set();
                            }
                        }
                        else
                            mre.Set();
                    }
                    else
                        mre.Set();
                }, ignoreErrors);
        }
        /// <summary>
        /// Fetches elements.zip once per cache path into a hashed ...props folder and records that
        /// folder as ElementsDirName; download errors leave ElementsDirName null without failing
        /// the overall download.
        /// </summary>
        private static void DownloadProperties(SimpleHttpClient http, string cachepath, string buildingpath, OfflineData result, List<ManualResetEvent> mres, ref string errmsg)
        {
            ManualResetEvent mre = new ManualResetEvent(false);
            mres.Add(mre);
            Action<Exception> ignoreErrors = ex =>
            {
                result.ElementsDirName = null;
                mre.Set();
            };
            string targetdir = Path.Combine(buildingpath, Utilities.Utilities.SanitizePath(DependencyServiceFactory.AppUtils.HashMD5(cachepath)) + "props");
            // An existing folder is reused without downloading, which is why a failed extraction
            // below removes the folder.
            if (DependencyServiceFactory.FileSystem.DirectoryExists(targetdir))
            {
                result.ElementsDirName = targetdir;
                mre.Set();
                return;
            }
            Action<Stream> success = dlstream =>
            {
                string tmpfile = Path.Combine(targetdir, "elements.zip");
                try
                {
                    DependencyServiceFactory.FileSystem.CreateDirectory(targetdir);
                    DependencyServiceFactory.FileSystem.WriteStream(tmpfile, dlstream);
                    using (Stream fs = DependencyServiceFactory.FileSystem.OpenStreamRead(tmpfile))
                    using (var reader = new ZipArchive(fs, ZipArchiveMode.Read, false))
                        foreach (var entry in reader.Entries)
                        {
                            string entrypath = Path.Combine(targetdir, entry.FullName);
                            // Entries whose resolved path leaves targetdir, for example names
                            // containing .. segments, are skipped.
                            if (!IsInsideFolder(targetdir, entrypath))
                                continue;
                            using (var s = entry.Open())
                                DependencyServiceFactory.FileSystem.WriteStream(entrypath, s);
                        }
                    result.ElementsDirName = targetdir;
                }
                catch (Exception)
                {
                    // Removing the partial folder stops the existence check above from treating it
                    // as complete next time; ElementsDirName stays null.
                    if (DependencyServiceFactory.FileSystem.DirectoryExists(targetdir))
                        DependencyServiceFactory.FileSystem.DeleteDirectory(targetdir, true);
                }
                finally
                {
                    // The downloaded zip is deleted whether extraction succeeded or not.
                    if (DependencyServiceFactory.FileSystem.FileExists(tmpfile))
                        DependencyServiceFactory.FileSystem.DeleteFile(tmpfile);
                    mre.Set();
                }
            };
            http.DownloadStreamAsync(cachepath + "elements.zip", success, ignoreErrors, 0);
        }
        /// <summary>
        /// Normalises both paths and requires path to start with folder plus one separator; e.g.
        /// folder /cache/xprops accepts /cache/xprops/a.json but rejects /cache/xprops2/a.json and
        /// /cache/y.json. The comparison is ordinal and therefore case-sensitive.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }
    }
}
