/*
 * Decides which map tiles to request from the tile provider, and in what order, whenever the view
 * changes or a tile finishes loading, fails or is reloaded. HandleTilesToLoad caches the view
 * center and level, sorts the wanted tiles nearest-first, and fills empty or temporary slots with
 * placeholder children of the nearest loaded ancestor. It then requests tiles directly until the
 * provider's pending limit is reached and queues the rest in PendingTilesToRequest. The load,
 * failure and reload handlers add entries to that queue and call RequestNextTileBatch, which
 * drains it by zoom level and then distance while capacity allows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TileEngine.TileProvider;
using TileEngine.Tile;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;

namespace TileEngine.Core.TileLoadPriorityStrategy
{
    class GpuSortedLevelLoadPriority : ITileLoadPriorityStrategy
    {
        /// <summary>
        /// Queued requests keyed by tile hash, so a tile is queued at most once. HandleTilesToLoad
        /// replaces the whole dictionary, which drops anything still queued from an earlier view.
        /// </summary>
        private Dictionary<string, TileRequest> PendingTilesToRequest = new Dictionary<string, TileRequest>();

        /// <summary>
        /// Cached by HandleTilesToLoad for the comparators, including the later sorts in
        /// RequestNextTileBatch, so those sort against the last view passed in.
        /// </summary>
        private Double2 Center { get; set; }
        private int Level { get; set; }

        public void HandleTilesToLoad(int level, AABS tileBoundingBox, List<Double3> tilesToRequest, TileMipMap tileMap)
        {
            this.Center = tileBoundingBox.Center;
            this.Level = level;

            // Ascending squared distance from the view center, so the nearest tiles are requested
            // first while provider capacity lasts.
            tilesToRequest.Sort(SortTilesToRequest);
            PendingTilesToRequest = new Dictionary<string, TileRequest>();

            uint numLvl = 0;
            uint numReq = 0;
            uint numPending = 0;
            bool hasRequestedBase = false;

            foreach (var t in tilesToRequest)
            {
                string th = TileBase.GetTileHash((int)t.X, (int)t.Y, (int)t.Z);

                var existingTile = tileMap.GetTileFromHash(th, (int)t.Z);

                // If there is a temporary tile there, and a valid ancestor, then free up that tile and replace with child of ancestor
                if (existingTile != null && existingTile.IsTemporary)
                {
                    // A temporary tile is re-parented only when the nearest loaded ancestor is a
                    // different tile from the one it was made from, and it keeps its missing flag.
                    TileBase ancestorTile = GetBestAncestorFromChild(tileMap, (int)t.X, (int)t.Y, (int)t.Z);
                    if (ancestorTile != null && ancestorTile != existingTile.OriginatingTile)
                    {
                        TileBase child = ancestorTile.CreateChild(t);
                        child.IsMissing = existingTile.IsMissing;
                        tileMap.SetTile(child, false);
                    }
                }

                if (existingTile == null)
                {
                    // An empty slot gets a child of the nearest loaded ancestor as a placeholder,
                    // so something can be drawn until the real tile arrives.
                    TileBase ancestorTile = GetBestAncestorFromChild(tileMap, (int)t.X, (int)t.Y, (int)t.Z);
                    if (ancestorTile != null)
                    {
                        TileBase child = ancestorTile.CreateChild(t);
                        tileMap.SetTile(child, false);
                        numLvl++;
                    }
                    else if (ancestorTile == null && hasRequestedBase == false)
                    {
                        // Request base
                        if (tileMap.TileProvider.IsTileRequested(TileBase.GetTileHash(0, 0, (int)tileMap.TileProvider.MinZoomLevel)) == false)
                        {
                            // With no ancestor loaded, the base tile (0, 0, MinZoomLevel) is
                            // requested, at most once per call because of hasRequestedBase.
                            tileMap.TileProvider.RequestTile(0, 0, (int)tileMap.TileProvider.MinZoomLevel, 0);
                        }
                        hasRequestedBase = true;
                    }
                }

                // Tiles already known to be missing are not requested again; empty slots are
                // requested even when a placeholder was just set.
                if (existingTile == null || existingTile.IsMissing == false)
                {
                    if (tileMap.TileProvider.IsTileRequested(th) == false)
                    {
                        // Over the provider's limit, the tile is queued instead, to be sent later
                        // by RequestNextTileBatch.
                        if (tileMap.TileProvider.NumPendingTiles < tileMap.TileProvider.MaxPendingRequests)
                        {
                            numReq++;
                            tileMap.TileProvider.RequestTile((int)t.X, (int)t.Y, (int)t.Z, 0);
                        }
                        else
                        {
                            numPending++;
                            TileRequest tileRequest = new TileRequest(t);
                            this.PendingTilesToRequest[th] = tileRequest; // Not ideal with equal keys when multithreaded, but can be ok
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks up one level at a time by halving x and y. Example: (5, 3, level 4) checks (2, 1,
        /// 3), then (1, 0, 2), and so on, returning the first tile found in the map.
        /// </summary>
        private TileBase GetBestAncestorFromChild(TileMipMap tileMap, int x, int y, int level, int depth = 0)
        {
            // Nothing exists above MinZoomLevel, so the search ends there with null.
            if (level <= tileMap.TileProvider.MinZoomLevel)
                return null;

            var hash = TileBase.GetTileHash(x >> 1, y >> 1, level - 1);
            
            TileBase ancestorTile = tileMap.GetTileFromHash(hash, level - 1);
            if (ancestorTile != null)
                return ancestorTile;

            return GetBestAncestorFromChild(tileMap, x >> 1, y >> 1, level - 1, depth + 1);
        }

        private void RequestNextTileBatch(TileProviderBase tileProvider)
        {
            // Works on a copy of the values so entries can be removed from the dictionary inside
            // the loop without breaking enumeration.
            var sortedPendingTilesToRequest = this.PendingTilesToRequest.ToList().Select(x => x.Value).ToList();
            sortedPendingTilesToRequest.Sort(SortTileRequests);
            foreach (var t in sortedPendingTilesToRequest)
            {
                // Each entry is checked against capacity at its turn; any entry that doesn't fit
                // stays queued for the next call.
                if (tileProvider.NumPendingTiles < tileProvider.MaxPendingRequests)
                {
                    var hash = TileBase.GetTileHash((int)t.Position.X, (int)t.Position.Y, (int)t.Position.Z);
                    if (this.PendingTilesToRequest.ContainsKey(hash))
                    {
                        this.PendingTilesToRequest.Remove(hash);
                    }

                    tileProvider.RequestTile((int)t.Position.X, (int)t.Position.Y, (int)t.Position.Z, t.Retries);
                }
            }
        }

        public void HandleTileLoaded(double currentLevel, AABS currentBBox, TileBase tile, TileMipMap tileMap)
        {
            // Past the provider's maximum zoom, a loaded tile is split into children at the
            // current level. Example: MaxZoomLevel 18, currentLevel 20, tile level 18 gives a gap
            // of 2, within MaxExtraZoomLevels, so it splits.
            if (currentLevel > tileMap.TileProvider.MaxZoomLevel && currentLevel > tile.Level && currentLevel - tile.Level <= TileRender.MaxExtraZoomLevels)
            {
                // Create and change to child tiles
                var children = tile.Split((uint)currentLevel);
                foreach (var ch in children)
                    tileMap.SetTile(ch, true);
            }

            // Every finished load tries to send more queued requests.
            RequestNextTileBatch(tileMap.TileProvider);
        }

        public void HandleTileLoadFailed(double currentLevel, AABS currentBBox, TileBase tile, TileMipMap tileMap)
        {
            // Number of levels to step up on failure: at least 1, or how far the view is past the
            // maximum zoom. Example: currentLevel 19, MaxZoomLevel 17 gives 2.
            int bitShiftSize = tileMap.TileProvider != null ? (int)Math.Max(1, (currentLevel - tileMap.TileProvider.MaxZoomLevel)) : 1;

            // If not at full level and tile is not too small then try to use larger tile - the provider/service may not support this level
            if (tileMap.TileProvider != null && tile.Level - bitShiftSize > tileMap.TileProvider.MinZoomLevel)
            {
                // The shift moves to the ancestor covering this tile. Example: with a shift of 2,
                // tile (100, 40, 19) becomes (25, 10, 17).
                var newTile = new Double3((int)tile.Position3D.X >> bitShiftSize, (int)tile.Position3D.Y >> bitShiftSize, tile.Position3D.Z - bitShiftSize);
                var th = TileBase.GetTileHash((int)newTile.X, (int)newTile.Y, (int)newTile.Z);

                TileBase existingTile = tileMap.GetTile(newTile);

                // The larger tile is queued only if nothing real is there and it is neither queued
                // nor already requested.
                if (existingTile == null || existingTile.IsTemporary) // This will replace a temporary survivor tile in the collection!
                {
                    // ...schedule the replacement tile to be requested
                    if (PendingTilesToRequest.ContainsKey(th) == false && tileMap.TileProvider.IsTileRequested(th) == false)
                        PendingTilesToRequest[th] = new TileRequest(newTile);
                }
            }

            RequestNextTileBatch(tileMap.TileProvider);
        }

        public void HandleTileReload(double currentLevel, AABS currentBBox, TileBase tile, TileMipMap tileMap)
        {
            // Overwrites any queued entry for this tile; the retry count of 2 is passed on to
            // RequestTile.
            PendingTilesToRequest[tile.TileHash] = new TileRequest(tile.Position3D) { Retries = 2 };
            RequestNextTileBatch(tileMap.TileProvider);
        }

        /// <summary>
        /// Orders by squared distance to Center after shifting x and y up to the cached level's
        /// grid. Example: Level 5 and a tile at Z 3 shift x and y left by 2, multiplying them by 4.
        /// </summary>
        private int SortTilesToRequest(Double3 t1, Double3 t2)
        {
            int l1 = (int)((this.Level - t1.Z));
            var dist1 = Double2.LengthSq(new Double2((int)t1.X << l1, (int)t1.Y << l1), this.Center);

            int l2 = (int)((this.Level - t2.Z));
            var dist2 = Double2.LengthSq(new Double2((int)t2.X << l2, (int)t2.Y << l2), this.Center);

            if (dist1 == dist2)
            {
                return 0;
            }
            else if (dist1 > dist2)
            {
                return 1;
            }

            return -1;
        }

        private int SortTileRequests(TileRequest t1, TileRequest t2)
        {
            // Lower zoom levels go first; ties are broken by the same distance rule as
            // SortTilesToRequest.
            if (t1.Position.Z < t2.Position.Z)
            {
                return -1;
            }
            else if (t1.Position.Z > t2.Position.Z)
            {
                return 1;
            }
            else
            {
                // Sort first by zoom level, low levels first
                // Then by distance to center
                int l1 = (int)((this.Level - t1.Position.Z));
                var dist1 = Double2.LengthSq(new Double2((int)t1.Position.X << l1, (int)t1.Position.Y << l1), this.Center);

                int l2 = (int)((this.Level - t2.Position.Z));
                var dist2 = Double2.LengthSq(new Double2((int)t2.Position.X << l2, (int)t2.Position.Y << l2), this.Center);

                if (dist1 == dist2)
                {
                    return 0;
                }
                else if (dist1 > dist2)
                {
                    return 1;
                }

                return -1;
            }
        }
    }
}
