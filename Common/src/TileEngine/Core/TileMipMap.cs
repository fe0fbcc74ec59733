/*
 * Keeps the tiles for one tile provider and decides which ones to request and which to evict.
 * UpdateMap turns a map-space box into a tile-space range at one level and collects the cells that
 * lack a real tile. It hands those cells to the load-priority strategy, then trims the cache
 * through the replacement strategy. Provider events come back through the handlers: loaded tiles
 * are stored with SetTile, and failed or missing tiles are flagged so they are not requested
 * again. The last update's level and box are stored so the handlers can pass them on. TileProvider
 * and TileLoadPriorityStrategy must be assigned before UpdateMap runs.
 */
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using System;
using System.Collections.Generic;
using Calbedex.Shared.Geometry3D;
using TileEngine.RenderAlgorithms;
using TileEngine.Tile;
using TileEngine.Core.TileReplacementStrategy;
using TileEngine.Core.TileLoadPriorityStrategy;
using TileEngine.TileProvider;

namespace TileEngine.Core
{
    public class TileMipMap
    {
        private SparseQuadTree _sparseQuadTree = new SparseQuadTree();

        public event EventHandler<TileBase> MapUpdated;

        /// <summary>
        /// Tile uses are reported to this strategy on every lookup hit and every store, and it
        /// chooses the eviction victims.
        /// </summary>
        public ITileReplacementStrategy TileReplacementStrategy { get; set; } = new WeightedLRU();
        private TileProviderBase _provider;
        public TileProviderBase TileProvider
        {
            get
            {
                return _provider;
            }
            set
            {
                // Unsubscribe event handlers from the current _provider
                if (_provider != null)
                {
                    // Detaching the old provider's handlers first keeps its late results from
                    // landing in the map that is about to be cleared.
                    _provider.TileLoaded -= TileLoadedHandler;
                    _provider.TileFailed -= TileFailedHandler;
                    _provider.TileRetry -= TileRetryHandler;
                    _provider.TileMissing -= TileFailedHandler;

                    // Clear all existing tiles
                    foreach (var tile in _sparseQuadTree.Tiles)
                        DiscardTile(tile);

                    // The old provider is stopped only after its tiles have been discarded.
                    _provider.Stopped = true;
                }

                _provider = value;
                // The provider receives this instance as its lock object; UpdateMap and
                // SplitTilesToNewLevel also lock on this instance.
                _provider.EventLocker = this;
                _provider.TileLoaded += new EventHandler<TileBase>(TileLoadedHandler);
                _provider.TileFailed += new EventHandler<TileBase>(TileFailedHandler);
                _provider.TileRetry += new EventHandler<TileBase>(TileRetryHandler);
                _provider.TileMissing += new EventHandler<TileBase>(TileFailedHandler);

                // calculate based on a 50 MB texture cache, 4 bytes per pixel
                MaxCachedTiles = (50 * 1024 * 1024) / (_provider.TileSize * _provider.TileSize * 4);

                _provider.Stopped = false;
            }
        }

        private bool SmoothTiles { get; } = true;
        public ITileLoadPriorityStrategy TileLoadPriorityStrategy { get; set; }

        /// <summary>
        /// The value 40 only holds until a provider is assigned, because the TileProvider setter
        /// overwrites it.
        /// </summary>
        public int MaxCachedTiles { get; set; } = 40;

        /// <summary>
        /// These two values are remembered because load, failure and retry events arrive later and
        /// their strategy calls need the most recent view.
        /// </summary>
        private int LevelForLastUpdate { get; set; }
        private AABS TileSpaceBBoxForLastUpdate { get; set; }

        public void UpdateMap(AABS bbox, int level, bool discardInvisibleTiles = true)
        {
            lock (this)
            {
                if (TileProvider == null)
                    return;

                // The box is clamped to the provider's tile range for this level before any
                // lookup.
                var tileSpaceBBox = GetTileBBoxFromMapSpaceBoundingBox(bbox, level);
                LevelForLastUpdate = level;
                TileSpaceBBoxForLastUpdate = tileSpaceBBox;

                var missingVisibleTiles = FindMissingVisibleTiles(tileSpaceBBox, level);

                TileLoadPriorityStrategy.HandleTilesToLoad(level, tileSpaceBBox, missingVisibleTiles, this);

                // Discarding runs after load requests are issued, so the visible tiles have just
                // been registered as used.
                if (discardInvisibleTiles)
                    DiscardTiles(tileSpaceBBox, level);
            }

        }

        /// <summary>
        /// Finds visible tiles that are missing
        /// </summary>
        /// <param name="tileCoordAABS">Visible area in tile coordinates</param>
        /// <param name="level">Zoom level</param>
        /// <returns>Positions of the missing tiles</returns>
        private List<Double3> FindMissingVisibleTiles(AABS tileCoordAABS, int level)
        {
            var missingVisibleTiles = new List<Double3>();
            // The loops start at the floor of the minimum and run while the value is below the
            // maximum. With min 2.3 and max 4.2, x takes 2, 3 and 4; with max 4.0 it stops at 3.
            for (int x = (int)Math.Floor(tileCoordAABS.Min.X); x < tileCoordAABS.Max.X; x++)
            for (int y = (int)Math.Floor(tileCoordAABS.Min.Y); y < tileCoordAABS.Max.Y; y++)
            {
                var tile = _sparseQuadTree.GetTile(x, y, level);
                // A temporary tile, such as a split placeholder, still counts as missing so that
                // the real tile is requested. If that placeholder was already marked missing, it
                // is accepted as the final content and is not requested again.
                if (tile == null || (tile.IsTemporary && !tile.IsMissing))
                {
                    missingVisibleTiles.Add(new Double3(x, y, level));
                }
                else
                {
                    TileReplacementStrategy.RegisterTileUse(tile);
                }
            }
            return missingVisibleTiles;
        }        

        private void DiscardTile(TileBase tile)
        {
            var position = tile.Position3D;
            // The level is read from the Z coordinate, which is the same value TileBase.Level
            // returns.
            var level = (int)position.Z;
            _sparseQuadTree.SparseMap[level].Remove(tile.TileHash);
            tile.Dispose();
        }

        public Dictionary<string, TileBase> GetTilesForLevel(int level)
        {
            // Returns the live dictionary held by the quad tree, not a copy, so changes made by
            // the caller change the map.
            return _sparseQuadTree.SparseMap[level];
        }

        public TileBase GetTileFromHash(string tilehash, int level)
        {
            return _sparseQuadTree.GetTileFromHash(tilehash, level);
        }

        public AABS GetMapSpaceBoundingBox(Double2 center, int width, int height, int level)
        {
            // Each of the four screen corners is offset from the center by half the width and
            // height. For example, an 800 by 600 view uses offsets of ±400 and ±300. Taking the
            // minimum and maximum over all four keeps the box axis-aligned even when the
            // projection flips or skews the corners.
            var bl = _provider.PixelOffsetMapSpace(center, new Double2(-width / 2.0, -height / 2.0), level);
            var tr = _provider.PixelOffsetMapSpace(center, new Double2(width / 2.0, height / 2.0), level);
            var br = _provider.PixelOffsetMapSpace(center, new Double2(width / 2.0, -height / 2.0), level);
            var tl = _provider.PixelOffsetMapSpace(center, new Double2(-width / 2.0, height / 2.0), level);
            var corner1 = new Double2(Math.Min(bl.X, Math.Min(tr.X, Math.Min(br.X, tl.X))), Math.Min(bl.Y, Math.Min(tr.Y, Math.Min(br.Y, tl.Y))));
            var corner2 = new Double2(Math.Max(bl.X, Math.Max(tr.X, Math.Max(br.X, tl.X))), Math.Max(bl.Y, Math.Max(tr.Y, Math.Max(br.Y, tl.Y))));

            return new AABS(corner1, corner2);
        }

        private AABS GetTileBBoxFromMapSpaceBoundingBox(AABS bbox, int level)
        {
            // All four corners are mapped because the map-to-tile transform may swap which corner
            // is smallest, for example when the Y axis is inverted.
            var bottomLeft = _provider.MapToTileSpace(new Double2(bbox.Min.X, bbox.Min.Y), level);
            var topLeft = _provider.MapToTileSpace(new Double2(bbox.Min.X, bbox.Max.Y), level);
            var bottomRight = _provider.MapToTileSpace(new Double2(bbox.Max.X, bbox.Min.Y), level);
            var topRight = _provider.MapToTileSpace(new Double2(bbox.Max.X, bbox.Max.Y), level);

            var tileMinX = Math.Min(bottomLeft.X, Math.Min(topLeft.X, Math.Min(bottomRight.X, topRight.X)));
            var tileMinY = Math.Min(bottomLeft.Y, Math.Min(topLeft.Y, Math.Min(bottomRight.Y, topRight.Y)));
            var tileMaxX = Math.Max(bottomLeft.X, Math.Max(topLeft.X, Math.Max(bottomRight.X, topRight.X)));
            var tileMaxY = Math.Max(bottomLeft.Y, Math.Max(topLeft.Y, Math.Max(bottomRight.Y, topRight.Y)));

            // The range is clamped to 0 and to the provider's maximum tile coordinates for the
            // level, so the loops never reach cells outside the pyramid.
            var min = new Double2(Math.Max(0, tileMinX), Math.Max(0, tileMinY));
            var max = new Double2(Math.Min(_provider.GetMaxTileCoords(level).X, tileMaxX), Math.Min(_provider.GetMaxTileCoords(level).Y, tileMaxY));
            return new AABS(min, max);
        }

        public TileBase GetTile(Double3 position)
        {
            // The double coordinates are truncated by the int casts.
            return _sparseQuadTree.GetTile((int)position.X, (int)position.Y, (int)position.Z);
        }

        public void SetTile(TileBase tile, bool silent = false)
        {
            var existingTile = _sparseQuadTree.GetTile((int)tile.Position.X, (int)tile.Position.Y,
                tile.Level);
            // Any previous tile at the same position is disposed before it is overwritten in the
            // map.
            if (existingTile != null)
                existingTile.Dispose();

            _sparseQuadTree.SetTile(tile);
            TileReplacementStrategy.RegisterTileUse(tile);
            // The silent flag lets TileLoadedHandler store a tile and run the strategy before it
            // raises MapUpdated itself.
            if (!silent)
            {
                MapUpdated?.Invoke(this, tile);
            }
        }

        public void SplitTilesToNewLevel(int fromLevel, uint toLevel, AABS toBbox)
        {
            lock (this)
            {
                int tilesAffected = 0;
                // The map-space box of the target view is converted into tile coordinates at the
                // coarser source level, so the loops below visit only the parents that cover the
                // view.
                var fromBbox = GetTileBBoxFromMapSpaceBoundingBox(toBbox, fromLevel);

                for (int x = (int)Math.Floor(fromBbox.Min.X); x < Math.Ceiling(fromBbox.Max.X); x++)
                {
                    for (int y = (int)Math.Floor(fromBbox.Min.Y); y < Math.Ceiling(fromBbox.Max.Y); y++)
                    {
                        TileBase tileToSplit = null;
                        // A negative source level skips the lookup, so nothing is split.
                        if (fromLevel >= 0)
                            tileToSplit = _sparseQuadTree.GetTile(x, y, fromLevel);
                        if (tileToSplit != null)
                        {
                            var tiles = tileToSplit.Split((uint)toLevel);
                            tilesAffected += tiles.Count;
                            foreach (var tile in tiles)
                            {
                                TileBase existingTile = null;
                                if (_sparseQuadTree.SparseMap[tile.Level].ContainsKey(tile.TileHash))
                                    existingTile = _sparseQuadTree.SparseMap[tile.Level][tile.TileHash];

                                // Only an empty cell or a temporary tile is replaced; a real tile
                                // already loaded at the finer level is kept and the new child is
                                // dropped.
                                if (existingTile == null || existingTile.IsTemporary)
                                {
                                    if (existingTile != null)
                                    {
                                        // The child inherits the missing flag, so a cell that
                                        // already failed is not requested again just because a new
                                        // placeholder took its place.
                                        tile.IsMissing = existingTile.IsMissing;
                                        existingTile.Dispose();
                                    }
                                    _sparseQuadTree.SparseMap[tile.Level][tile.TileHash] = tile;

                                    TileReplacementStrategy.RegisterTileUse(tile);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void DiscardTiles(AABS bbox, int level)
        {
            // first, check if we need to discard tiles
            var existingTiles = _sparseQuadTree.Tiles;
            // Nothing is evicted while the total tile count is at or below MaxCachedTiles.
            if (existingTiles.Count <= MaxCachedTiles)
                return;
            // then only consider tiles that are not in the current zoomlevel inside the bbox
            var discardableTiles = new List<TileBase>();
            foreach (var tile in existingTiles)
            {
                // Level-0 tiles are never discarded.
                if (tile.Level == 0)
                    continue;
                // A tile is a candidate if it belongs to another level or lies outside the visible
                // box. Visible tiles at the current level are kept, so the count can stay above
                // the limit.
                if ((int)tile.Position3D.Z != level || (!tile.IntersectsBBox(bbox)))
                {
                    discardableTiles.Add(tile);
                }
            }
            if (discardableTiles.Count == 0)
                return;
            var tilesToDiscard = TileReplacementStrategy.FindTilesToDiscard(
                discardableTiles, (existingTiles.Count - MaxCachedTiles), bbox, level);
            foreach (var tile in tilesToDiscard)
            {
                DiscardTile(tile);
            }
        }

        private void TileLoadedHandler(object sender, TileBase tile)
        {
            tile.SmoothTiles = SmoothTiles;
            // The tile is stored, the strategy is notified, and only then is MapUpdated raised,
            // once.
            SetTile(tile, true);
            TileLoadPriorityStrategy.HandleTileLoaded(LevelForLastUpdate, TileSpaceBBoxForLastUpdate, tile, this);
            MapUpdated?.Invoke(this, tile);
        }

        private void TileFailedHandler(object sender, TileBase tile)
        {
            tile.SmoothTiles = SmoothTiles;

            // if the existing sparsemap tile is a temporary one, we want to mark it missing, so that it isn't tried again
            var existingTile = GetTileFromHash(tile.TileHash, tile.Level);

            if (existingTile != null)
            {
                existingTile.IsMissing = true;
            }

            // Both TileFailed and TileMissing events arrive here. The strategy receives the level
            // and box remembered from the last UpdateMap.
            TileLoadPriorityStrategy.HandleTileLoadFailed(LevelForLastUpdate, TileSpaceBBoxForLastUpdate, tile, this);
        }

        private void TileRetryHandler(object sender, TileBase tile)
        {
            tile.SmoothTiles = SmoothTiles;

            // A retry only informs the strategy; the map itself is left unchanged.
            TileLoadPriorityStrategy.HandleTileReload(LevelForLastUpdate, TileSpaceBBoxForLastUpdate, tile, this);
        }
    }
}
