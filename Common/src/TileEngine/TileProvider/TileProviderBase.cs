/*
 * Base class for tile sources. It holds the projected extent, the zoom range and the level-0 pixel
 * size, and it loads tiles asynchronously. RequestTile records each tile hash in PendingTiles to
 * drop duplicate requests. Then, on a worker task, it reads the image from a file, from TileCache
 * or over HTTP, fills a GpuTextureTile and raises TileLoaded or TileFailed. Each of these events
 * goes through HandleEventLocked, which also clears the pending entry. Subclasses supply the
 * map-to-tile transforms and GetURL, while MapToProviderSpace and ProviderToMapSpace default to
 * identity.
 */
using Common.Caching;
using Common.Utilities;
using Calbedex.Shared;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace TileEngine.TileProvider
{
	public abstract class TileProviderBase
    {
        /// <summary>
        /// When this is set, pending-entry removal and event handlers run while holding this
        /// object, which serialises them with any other code that locks it.
        /// </summary>
        public object EventLocker;
        public double MinZoomLevel { get; protected set; }
        public int TileSize { get; protected set; } = 256;
        private bool ShouldUseCache { get; set; } = true;
        public bool Stopped { get; set; }
        public TileEngine.Base.TextureManager TextureManager { get; set; }

        public double PixelSizeLevel0 { get; protected set; } = 1f;
        public double MaxZoomLevel { get; protected set; } = 12f;
        public double SummaryZoomLevel { get; protected set; } = 6f;

        public double CollapseDistanceMultiplier { get; } = 1.0;

        public Double2 Min { get { return new Double2(_min.X, _min.Y); } }
        public Double2 Max { get { return new Double2(_max.X, _max.Y); } }
        public Double2 Center { get { return (_min + _max) * 0.5; } }
        public AABS ProviderSpaceExtent { get { return new AABS() { Min = Min, Max = Max }; } }
        public bool MapSpaceHasInvertedY { get; protected set; }

        public HashSet<string> PendingTiles { get; protected set; } = new HashSet<string>();
        public int NumPendingTiles { get { return PendingTiles.Count; } }
        public int MaxPendingRequests { get; protected set; } = 12;

        /// <summary>
        /// Both branches do the same work; the only difference is whether it runs inside
        /// EventLocker. A null tileIndex leaves PendingTiles untouched, and a null handler means no
        /// subscribers.
        /// </summary>
        protected void HandleEventLocked(EventHandler<TileEngine.Tile.TileBase> handler, TileEngine.Tile.TileBase tile, string tileIndex)
        {
            if (EventLocker != null)
                lock(EventLocker)
                {
                    if (tileIndex != null)
                        lock (PendingTiles)
                            PendingTiles.Remove(tileIndex);

                    if (handler != null)
                        handler.Invoke(this, tile);
                }
            else
            {
                if (tileIndex != null)
                    lock (PendingTiles)
                        PendingTiles.Remove(tileIndex);

                if (handler != null)
                    handler.Invoke(this, tile);
            }
        }

        public event EventHandler<TileEngine.Tile.TileBase> TileLoaded;
        public event EventHandler<TileEngine.Tile.TileBase> TileFailed;
        public event EventHandler<TileEngine.Tile.TileBase> TileRetry;
        public event EventHandler<TileEngine.Tile.TileBase> TileMissing;

        protected Double2 _min = new Double2(-1, -1);
        protected Double2 _max = new Double2(1, 1);

	    private SimpleHttpClient client = new SimpleHttpClient ();

        public TileProviderBase(int tileSize, Double2 min, Double2 max, double pixelSizeLevel0, int maxLevel, int minLevel = 0, bool useCache = true)
        {
            TileSize = tileSize;
            _min = min;
            _max = max;
            PixelSizeLevel0 = pixelSizeLevel0;
            MaxZoomLevel = maxLevel;
            MinZoomLevel = minLevel;
            // Example: 22 levels give a summary level of 17.
            SummaryZoomLevel = MaxZoomLevel - 5;

            ShouldUseCache = useCache;
        }

        public void RequestTile(int x, int y, int level, int retries)
        {
            if (Stopped)
                return;

            string tileIndex = TileEngine.Tile.TileBase.GetTileHash(x, y, level);

            lock (PendingTiles)
            {
                // The hash identifies the tile, so a second request for the same x, y and level
                // returns here until the first one is handled.
                if (PendingTiles.Contains(tileIndex))
                    return;

                PendingTiles.Add(tileIndex);
            }

            TileEngine.Tile.GpuTextureTile tile = new TileEngine.Tile.GpuTextureTile(new Double3(x, y, level), TileSize);

            // Levels beyond MaxZoomLevel are never fetched: the tile fails at once, and no event
            // is raised if Stopped.
            if (level > MaxZoomLevel)
            {
                if (!Stopped)
                {
                    HandleEventLocked(TileFailed, tile, tileIndex);
                }

                return;
            }
				
            string url = GetURL(x, y, level);

            // Loading runs on a thread-pool task, so the file and cache paths raise their events
            // off the caller's thread. OnlyOnFaulted sends any exception thrown in the task body
            // to ReportError.
            System.Threading.Tasks.Task.Run(new Func<String>(() =>
                {
                    if (url.StartsWith("file://"))
                    {
                        url = Utilities.RemoveFileProtocol(url);
                        var fs = Common.DependencyServices.DependencyServiceFactory.FileSystem;
                        if (!fs.FileExists(url))
                        {
                            // A missing file marks the tile missing and fails it, even when
                            // Stopped.
                            tile.IsMissing = true;
                            HandleEventLocked(TileFailed, tile, tileIndex);
                            return null;
                        }
                        else
                        {
                            var reader = new MemoryStream(fs.ReadAllBytes(url));
                            tile.SetBitmap(reader, url, TextureManager);

                            if (!Stopped)
                            {
                                HandleEventLocked(TileLoaded, tile, tileIndex);
                            }
                        }
                    }
                    else
                    {
                        // With caching off, the lookup is skipped and every tile is downloaded.
                        var buffer = ShouldUseCache ? TileCache.Instance.Get(url) : null;

                        if (buffer != null)
                        {

                            var reader = new MemoryStream(buffer);
                            tile.SetBitmap(reader, url, TextureManager);

                            if (!Stopped)
                            {
                                HandleEventLocked(TileLoaded, tile, tileIndex);
                            }
                        }
                        else
                        {
		    				// The downloaded bytes are decoded first and then stored under the
		    				// URL, so later requests for the same URL hit the cache. The error
		    				// callback marks the tile missing and fails it.
		    				client.DownloadMemoryAsync (url, true, (MemoryStream result) =>
                            {
                                tile.SetBitmap(result, url, TextureManager);

                                if (ShouldUseCache)
                                    TileCache.Instance.Add(url, result.ToArray());

                                if (!Stopped)
                                {
                                    HandleEventLocked(TileLoaded, tile, tileIndex);
                                }
                            }, (Exception e) =>
                            {
                                tile.IsMissing = true;

                                HandleEventLocked(TileFailed, tile, tileIndex);
                            });
                        }

                        // The counter is static, so all providers share it. On every hundredth
                        // non-file request it is reset and TileCache is trimmed with Clean(500).
                        if (Interlocked.Increment(ref cacheCleanCounter) == 100)
                        {
                            cacheCleanCounter = 0;
                            TileCache.Instance.Clean(500);
                        }
                    }

					return null;
				})).ContinueWith(Common.Utilities.CalbedexUtil.ReportError, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        public void RequestTiles(List<Double3> tiles)
        {
            foreach (var tile in tiles)
            {
                // Components are truncated to int, and Z is used as the level.
                RequestTile((int)tile.X, (int)tile.Y, (int)tile.Z, 0);
            }
        }

        public void RemoveAllPendingTiles()
        {
            // Swaps in a new empty set, so later requests for any tile are accepted again.
            PendingTiles = new HashSet<string>();
        }

        public Double2 PixelOffsetMapSpace(Double2 p, Double2 offset, int level)
        {
            // Map space to provider's internal space
            var providerSpaceStart = this.MapToProviderSpace(p);

            // Deduce movement in provider's space (meters)
            var pixelSize = PixelSizeLevel0 / Math.Pow(2f, level);

            // The offset is added along provider-space axes without flipping Y. Example: a
            // PixelSizeLevel0 of 100 at level 2 gives a pixel size of 25, so offset (4, -2) moves
            // by (100, -50).
            var providerSpaceEnd = providerSpaceStart + new Double2(offset.X * pixelSize, offset.Y * pixelSize);

            // Back to map space
            return this.ProviderToMapSpace(providerSpaceEnd);
        }

        public Double2 GetMaxTileCoords(int level)
        {
            double pixelSize = PixelSizeLevel0 / Math.Pow(2f, level);

            // Counts the tiles needed to span the extent, rounding up. For Google at level 3 the
            // pixel size is EarthSize/2048, so one tile spans EarthSize/8, giving 8 by 8.
            int px = (int)Math.Ceiling((_max.X - _min.X) / (pixelSize * TileSize));
            int py = (int)Math.Ceiling((_max.Y - _min.Y) / (pixelSize * TileSize));
            return new Double2(px, py);
        }

        public bool IsTileRequested(string tileHash)
        {
            return PendingTiles.Contains(tileHash);
        }

        static int cacheCleanCounter = 0;

        /// <summary>
        /// Implementations return fractional tile coordinates whose integer parts are the tile
        /// column and row at the given level.
        /// </summary>
        public abstract Double2 MapToTileSpace(Double2 mapPosition, int level);
        public abstract Double2 TileToMapSpace(Double3 tilePosition);
        public abstract Double2 GetPixelOffset(Double2 mapSpaceP1, Double2 mapSpaceP2, int level);

        /// <summary>
        /// Returns the corner nearest the top of the screen: Min.Y when map Y grows downward, Max.Y
        /// otherwise.
        /// </summary>
        public virtual Double2 GetTopLeftMapSpaceOfBoundingbox(AABS bbox)
        {
            if (MapSpaceHasInvertedY)
                return new Double2(bbox.Min.X, bbox.Min.Y);
            else
                return new Double2(bbox.Min.X, bbox.Max.Y);
        }

        /// <summary>
        /// Identity by default, so map space is the provider's own space unless a subclass projects
        /// it.
        /// </summary>
        protected virtual Double2 MapToProviderSpace(Double2 p)
        {
            return new Double2(p.X, p.Y);
        }
        protected virtual Double2 ProviderToMapSpace(Double2 p)
        {
            return new Double2(p.X, p.Y);
        }

        protected abstract String GetURL(int x, int y, int level);
    }
}
