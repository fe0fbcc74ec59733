/*
 * Holds tiles in one dictionary per mip level, for levels 0 through 26, each keyed by the tile
 * hash. A tile is looked up by level first and then by hash. Storing a tile whose hash already
 * exists replaces the entry without disposing the old tile.
 */
using System.Collections.Generic;
using System.Linq;
using TileEngine.Tile;

namespace TileEngine.Core
{
    class SparseQuadTree
    {
        public const int MAX_MIP_LEVEL = 26;
        public const int MIN_MIP_LEVEL = 0;

        public List<TileBase> Tiles
        {
            get
            {
                // Builds a fresh list on every read by walking the levels from 26 down to 0, so a
                // caller can remove tiles from the map while iterating the result.
                var tiles = new List<TileBase>();
                // Iterate from high level to low level, so that lower resolution tiles are drawn atop high resolution tiles
                for (var level = MAX_MIP_LEVEL; level >= MIN_MIP_LEVEL; level--)
                {
                    foreach (var tile in SparseMap[level].Values)
                    {
                        tiles.Add(tile);
                    }
                }
                return tiles;
            }
        }

        public Dictionary<int, Dictionary<string, TileBase>> SparseMap = new Dictionary<int, Dictionary<string, TileBase>>();
        public SparseQuadTree()
        {
            for (var i = MIN_MIP_LEVEL; i <= MAX_MIP_LEVEL; ++i)
            {
                // All 27 levels are created up front, so indexing SparseMap for levels 0 to 26
                // never misses; any other level throws on direct indexing.
                SparseMap[i] = new Dictionary<string, TileBase>();
            }
        }

        public void SetTile(TileBase tile)
        {
            SparseMap[tile.Level][tile.TileHash] = tile;
        }

        public TileBase GetTile(int x, int y, int level)
        {
            var tileName = TileBase.GetTileHash(x, y, level);
            return GetTileFromHash(tileName, level);
        }

        public TileBase GetTileFromHash(string hash, int level)
        {
            Dictionary<string, TileBase> tilesForLevel;
            TileBase retval;
            // Both lookups use TryGetValue, so an unknown level or hash returns null instead of
            // throwing.
            if (SparseMap.TryGetValue(level, out tilesForLevel) && tilesForLevel.TryGetValue(hash, out retval))
                return retval;
            return null;
        }
    }
}
