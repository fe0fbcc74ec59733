/*
 * Keeps a per-element colour mask for the scene renderer, indexed by render colour, and hands it
 * to the engine after every change. The static helpers talk to the proxy client: Preload asks the
 * server to apply each filter, inflates the result and writes it to the path Loader gives for that
 * filter. SetFromFile later reads that file back into the mask. Update layers the hidden elements
 * and the single marked element on top of the loaded mask and is the only place the mask reaches
 * the engine, under a lock on the engine object.
 */
using BIMProxy;
using Common.DependencyServices;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;

namespace Common.BimEngine
{
    public class ElementFilter
    {
        Common.DependencyServices.ISceneRenderer engine;
        /// <summary>
        /// Stays -1 until SetFromFile is called; Update only reads a filter file when this is above
        /// zero, and otherwise fills the mask with the default value.
        /// </summary>
        private int baseBuildingID;

        public int FilterID {
            get
            {
                return filterID;
            }
        }

        private int filterID;
        private List<int> hiddenElements = new List<int>();
        private const uint SELECTION_COLOR = 0xFFCCFFE1;
        /// <summary>
        /// One entry per render colour. Hiding an element clears only the top byte of its entry;
        /// the low 24 bits are kept.
        /// </summary>
        private uint[] map = new uint[2048];
        private int MarkedID = -1;
        /// <summary>
        /// Holds the entry the marked element had before SELECTION_COLOR overwrote it, so SetMarked
        /// can restore it.
        /// </summary>
        private uint MarkedBackup;

        public ElementFilter(Common.DependencyServices.ISceneRenderer engine)
        {
            this.engine = engine;
            this.baseBuildingID = -1;
            this.filterID = -1;
        }

        /// <summary>
        /// Without resetHidden, the existing hidden list is applied again to the newly loaded mask.
        /// The marked element is always dropped, because Update with reget clears MarkedID.
        /// </summary>
        public void SetFromFile(int basebuildingid, int filterid, Action refresh, bool resetHidden = false)
        {
            this.baseBuildingID = basebuildingid;
            this.filterID = filterid;
            if (resetHidden)
            {
                hiddenElements.Clear();
            }

            Update(true, true, refresh);
        }

        /// <summary>
        /// A failure goes to err when it is given, otherwise it becomes succ(null). On success an
        /// empty or null descriptor yields "" rather than a hash.
        /// </summary>
        internal static void GetBaseFilter(ProxyClient client, int siteid, Action<Exception, System.Xml.Linq.XElement> err, Action<string> succ)
        {
            client.BeginElementFilterGetSiteBase(siteid, (ex2, e2) =>
            {
                if (err != null)
                {
                    err(ex2, e2);
                }
                else
                {
                    succ(null);
                }
            }, res =>
            {
                string hash = res.Descriptor;
                hash = string.IsNullOrEmpty(hash) ?
                    "" : DependencyServiceFactory.AppUtils.HashMD5(hash);
                succ(hash);
            });
        }

        /// <summary>
        /// A failed request reports null instead of an empty sequence, so callers must check for
        /// null.
        /// </summary>
        internal static void GetOnlineFilterIDs(ProxyClient client, int basebuildingid, Action<IEnumerable<int>> succ)
        {
            client.BeginElementFilterGetForBaseBuilding(basebuildingid, (ex2, e2) =>
            {
                succ(null);
            }, filters =>
            {
                succ(filters.Select(x => x.ID));
            });
        }

        /// <summary>
        /// A failed building lookup goes to err, but a failed filter lookup still calls succ, with
        /// an empty list.
        /// </summary>
        internal static void Preload(ProxyClient client, int basebuildingid, string basefilterhash,
                                                        Action<List<ViewElementFilter>> succ, Action<string> err)
        {
            client.BeginBuildingGetByBaseID(basebuildingid, true, (x, e) =>
            {
                err(x.Message);
            }, (ViewBuilding building) =>
            {
                client.BeginElementFilterGetForBaseBuilding(basebuildingid, (ex2, e2) =>
                {
                    succ(new List<ViewElementFilter>(0));
                }, resfilters =>
                {
                    // Shared by every request callback. When several requests fail, whichever
                    // writes last is the one reported.
                    Exception error = null;
                    List<ManualResetEvent> manualResetEvents = new List<ManualResetEvent>();
                    List<ViewElementFilter> filters = new List<ViewElementFilter>();
                    // Adds a filter with ID 0 for the site base. Because its ID is not positive,
                    // it is applied through its descriptor below.
                    if (!string.IsNullOrEmpty(basefilterhash))
                    {
                        filters.Add(new ViewElementFilter()
                        {
                            ID = 0,
                            Descriptor = "<root/>",
                            Name = "Base"
                        });
                    }

                    filters.AddRange(resfilters);
                    foreach (var filter in filters)
                    {
                        ManualResetEvent mre = new ManualResetEvent(false);
                        manualResetEvents.Add(mre);
                        Action<byte[]> action = (deflated) =>
                        {
                            try
                            {
                                using (var fs = new MemoryStream(deflated))
                                using (DeflateStream ds = new DeflateStream(fs, CompressionMode.Decompress))
                                {
                                    var dest = Loader.GetFilterPath(basebuildingid, filter.ID);
                                    DependencyServiceFactory.FileSystem.WriteStream(dest, ds);
                                }
                            }
                            catch (Exception ex)
                            {
                                error = ex;
                            }
                            finally
                            {
                                // Each event is set exactly once, either here or in the failure
                                // callback, so the waits below can finish.
                                mre.Set();
                            }
                        };

                        if (filter.ID > 0)
                        {
                            client.BeginElementFilterApply(building.ID, filter.ID, (ex, el) =>
                            {
                                error = ex; mre.Set();
                            }, action);
                        }
                        else
                        {
                            client.BeginElementFilterApplyDescriptor(building.ID, filter.Descriptor, (ex, el) =>
                            {
                                error = ex; mre.Set();
                            }, action);
                        }
                    }

                    // Blocks this callback until every filter has been written or has failed, then
                    // disposes each event.
                    foreach (var mre in manualResetEvents)
                    {
                        mre.WaitOne();
                        mre.Dispose();
                    }
                    if (error != null)
                    {
                        err(error.Message);
                    }
                    else
                    {
                        succ(filters);
                    }
                });
            });
        }

        public void Reset(int maxid)
        {
            // Rounds maxid + 1 up to a multiple of 1024 so that maxid is always a valid index. For
            // example, maxid 1500 gives 2524 & ~1023 = 2048, and maxid 1023 gives 1024.
            map = new uint[(maxid + 1024) & ~1023];
            this.hiddenElements.Clear();
            MarkedID = -1;
            Update(true, true, null);
        }

        public void ResetHidden(Action refresh)
        {
            this.hiddenElements.Clear();
            Update(true, true, refresh);
        }

        public void AddHidden(int renderColor)
        {
            // Values outside the mask are ignored, and values already hidden are skipped. The mask
            // is then pushed without reloading the filter file.
            if(renderColor < 0 || renderColor >= map.Length)
            {
                return;
            }

            if (!hiddenElements.Contains(renderColor))
            {
                // A hidden element cannot stay marked, otherwise Update would paint it with
                // SELECTION_COLOR again.
                if (MarkedID == renderColor)
                {
                    MarkedID = -1;
                }

                hiddenElements.Add(renderColor);
                map[renderColor] &= 0x00ffffff;
                Update(false, false);
            }
        }

        public void SetMarked(int renderColor)
        {
            // Passing zero or a negative value clears the current mark. Index 0 is never marked,
            // because both checks below need a value above zero.
            if (renderColor == MarkedID)
            {
                return;
            }

            bool changed = false;
            // Restores the saved entry before a new element is marked, so only one entry ever
            // holds SELECTION_COLOR.
            if (MarkedID > 0 && MarkedID < map.Length)
            {
                map[MarkedID] = this.MarkedBackup;
                changed = true;
            }

            MarkedID = -1;
            if (renderColor > 0 && renderColor < map.Length)
            {
                MarkedID = renderColor;
                this.MarkedBackup = map[MarkedID];
                map[MarkedID] = SELECTION_COLOR;
                changed = true;
            }
            if (changed)
            {
                Update(false, false);
            }
        }

        /// <summary>
        /// reget reloads the filter file or the default fill, rehide reapplies the hidden list, and
        /// the marked element is painted last so it ends up on top.
        /// </summary>
        private void Update(bool reget, bool rehide, Action refresh = null)
        {
            if (reget)
            {
                MarkedID = -1;
                var filterPath = Loader.GetFilterPath(baseBuildingID, filterID);
                if (baseBuildingID > 0 && DependencyServiceFactory.FileSystem.FileExists(filterPath))
                {
                    byte[] data = DependencyServiceFactory.FileSystem.ReadAllBytes(filterPath);
                    // The mask takes the size of the file, four bytes per entry, so a file can
                    // shrink or grow a mask that Reset sized.
                    if(map == null || data.Length/4 != map.Length)
                    {
                        map = new uint[data.Length / 4];
                    }

                    System.Buffer.BlockCopy(data, 0, map, 0, data.Length);
                }
                else
                {
                    // With no file, every entry gets the same default value, whose low 24 bits are
                    // zero.
                    for (int i = 0; i < map.Length; i++)
                    {
                        map[i] = 0x7F000000;
                    }
                }
            }

            if (rehide)
            {
                foreach (var i in hiddenElements)
                {
                    // Hidden values beyond the current mask are skipped but kept in the list, so
                    // they apply again if a later mask is large enough.
                    if(i < map.Length)
                    {
                        map[i] &= 0x00ffffff;
                    }
                }
            }

            if (MarkedID >= 0)
            {
                map[MarkedID] = SELECTION_COLOR;
            }

            lock (engine)
            {
                engine.SetMask(map);
            }

            if (refresh != null)
            {
                refresh();
            }
        }
    }
}
