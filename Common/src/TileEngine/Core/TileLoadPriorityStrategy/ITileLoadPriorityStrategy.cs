/*
 * Policy interface for tile loading: one call receives the Double3 list of tiles to request for an
 * integer level, and three callbacks report that a tile loaded, failed or was reloaded, each
 * passing the current level as a double, the box and the tile map.
 */
using System;
using System.Collections.Generic;
using TileEngine.Tile;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using Math = Calbedex.Shared.DalMath;

namespace TileEngine.Core.TileLoadPriorityStrategy
{
    public interface ITileLoadPriorityStrategy
    {
        void HandleTilesToLoad(int level, AABS tileBoundingBox, List<Double3> tilesToRequest, TileMipMap tileMap);
        void HandleTileLoaded(double currentLevel, AABS currentBBox, TileBase tile, TileMipMap tileMap);
        void HandleTileLoadFailed(double currentLevel, AABS currentBBox, TileBase tile, TileMipMap tileMap);
        void HandleTileReload(double currentLevel, AABS currentBBox, TileBase tile, TileMipMap tileMap);
    }
}
