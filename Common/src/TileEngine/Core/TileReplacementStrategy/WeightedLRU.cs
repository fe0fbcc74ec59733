/*
 * Picks tiles to evict by a weighted least-recently-used score. RegisterTileUse gives each tile an
 * increasing use counter plus a bonus for low zoom levels, and FindTilesToDiscard removes the
 * lowest scores first among unlocked tiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TileEngine.Tile;
using Calbedex.Shared.Geometry2D;

namespace TileEngine.Core.TileReplacementStrategy
{
    public class TileReplacementDataBase
    {
        public int Count { get; set; }
        public double TileValue { get; set; }
    }

    // This class uses "Weighted least recently used" to find old tiles that can be discarded
    class WeightedLRU : ITileReplacementStrategy
    {
        public List<TileBase> FindTilesToDiscard(List<TileBase> invisibleTiles, int tilesToDiscard, AABS bbox, int level)
        {
            List<TileBase> result = new List<TileBase>();

            // Returns null rather than an empty list here.
            if (tilesToDiscard == 0 || invisibleTiles.Count == 0)
                return null;

            // Every tile must be a GpuTextureTile and must have been registered, or the cast or
            // the comparer throws.
            result = invisibleTiles.Where(x => ((GpuTextureTile)x).Locked == false).ToList();
            result.Sort(TileComparerFunction);

            if (result.Count > tilesToDiscard)
            {
                result.RemoveRange(tilesToDiscard, result.Count - tilesToDiscard);
            }

            return result;
        }

        public void RegisterTileUse(TileBase tile)
        {
            if (tile.TileReplacementData == null)
            {
                tile.TileReplacementData = new TileReplacementDataBase();
            } 

            tile.TileReplacementData.Count++;
            // Lower values are evicted first. Example: counter 100 at two levels below
            // MAX_MIP_LEVEL gives 120, which outlives a tile at MAX_MIP_LEVEL used at counter 105.
            tile.TileReplacementData.TileValue = this.UsageCounter++ + 10 * (SparseQuadTree.MAX_MIP_LEVEL - tile.Position3D.Z);
        }

        public WeightedLRU()
        {
            UsageCounter = 0;
        }

        private int TileComparerFunction(TileBase tileA, TileBase tileB)
        {
            return (int)(tileA.TileReplacementData.TileValue - tileB.TileReplacementData.TileValue);
        }

        long UsageCounter;
    }
}
