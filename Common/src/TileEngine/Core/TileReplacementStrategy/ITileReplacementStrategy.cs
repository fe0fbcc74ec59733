/*
 * Tile eviction policy: records each tile use, then chooses which invisible tiles to discard,
 * given a count, box and level.
 */
using System.Collections.Generic;
using Calbedex.Shared.Geometry2D;
using TileEngine.Tile;

namespace TileEngine.Core.TileReplacementStrategy
{
    public interface ITileReplacementStrategy
    {
        void RegisterTileUse(TileBase tile);
        List<TileBase> FindTilesToDiscard(List<TileBase> invisibleTiles, int tilesToDiscard, AABS bbox, int level);
    }
}
