/*
 * Holds the view state, meaning a map-space center and a fractional zoom level, and converts
 * between canvas pixels and map space through the tile provider. Changing Center or ZoomLevel
 * clamps the value, asks the tile map for tiles at the floored level, and raises MapChanged. Draw
 * takes the tile map lock and turns the tiles for that level plus the visible overlay elements
 * into quads and meshes for the renderer. Pinch gestures turn off tile requests and reuse the last
 * drawn tile set until EndPinchZoom splits tiles to the new level and requests again. _sceneDirty
 * is set by every change and cleared by Draw, so callers can poll SceneDirty before redrawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TileEngine.TileProvider;
using TileEngine.Tile;
using Common.Overlay;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using TileEngine.Core.TileLoadPriorityStrategy;
using TileEngine.Core.TileReplacementStrategy;

namespace TileEngine.Core
{
    public class TileRender
    {
        private uint _numEvents;
        private int _startEventstime;

        protected TileMipMap _tileMap = new TileMipMap();
        protected Double2 _center = Double2.Zero;
        /// <summary>
        /// Fractional zoom: the integer part picks the tile level, and the fraction becomes
        /// CanvasSpaceScale.
        /// </summary>
        protected double _level = 4;
        /// <summary>
        /// -1 means no pinch is in progress; otherwise it holds the floored level at which the
        /// pinch began.
        /// </summary>
        protected int _startLevel = -1;
        private Double2 originalCenter;
        private double originalZoomLevel;
        private bool _sceneDirty;
        protected int _numExtraZoomLevels;
        /// <summary>
        /// Caps NumExtraZoomLevels, and is also used by the load priority strategy to limit how far
        /// tiles are split past the provider's maximum.
        /// </summary>
        public const int MaxExtraZoomLevels = 3;
        protected double _levelDrawOffset = 0;
        /// <summary>
        /// Tiles drawn last; during a pinch they are reused so the picture stays stable while
        /// requests are off.
        /// </summary>
        protected Dictionary<string, TileBase> _tilesDuringDraw = new Dictionary<string, TileBase>();

        public bool AllowTileRequest { get; set; } = true;
        public bool OverlayCulling { get; set; } = true;
        public bool OverlayLevelCulling { get; set; }
        public int OverlayLevelCullingLevel { get; set; } = 10;
        private bool DoubleClickZoomEnabled { get; set; } = true;
        public List<OverlayElementBase> OverlayElements { get; private set; } = new List<OverlayElementBase>();

        private bool CopyTilesWhenZooming { get; set; } = true;
        public event EventHandler MapChanged;
        public event EventHandler MapReady;

        Double2 previousCenter = Double2.Zero;

        public TileRender()
        {
            _tileMap.MapUpdated += MapUpdated;
            TileLoadPriorityStrategy = new GpuSortedLevelLoadPriority();
        }

        private void DispatchMapChangedEvent()
        {
            MapChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ZoomOut(Double2? p = null)
        {
            if (p != null)
            {
                // Moves the center using a factor of -1 around point p before stepping down one
                // level.
                var newCenter = NewCenterWithFixedPosition(-1, p.Value, _center);
                Center = newCenter;
            }

            ZoomLevel -= 1;
        }

        public void ZoomIn(Double2? p = null)
        {
            if (p != null)
            {
                // Moves the center halfway toward point p before stepping up one level.
                var newCenter = NewCenterWithFixedPosition(0.5, p.Value, _center);
                Center = newCenter;
            }

            ZoomLevel += 1;
        }

        public int Width { get; set; }
        public int Height { get; set; }

        public double ZoomLevel
        {
            get { return _level; }
            set { SetZoomLevel(value); }
        }

        /// <summary>
        /// Clamps to [MinZoomLevel, MaxZoomLevel + NumExtraZoomLevels]. Example: Min 0, Max 18 and
        /// 2 extra levels turn 22 into 20. When silent is set, no tiles are requested and no event
        /// is raised.
        /// </summary>
        protected void SetZoomLevel(double value, bool silent = false)
        {
            _level = Math.Min(value, _tileMap.TileProvider.MaxZoomLevel + NumExtraZoomLevels);
            _level = Math.Max(_level, _tileMap.TileProvider.MinZoomLevel);
            _sceneDirty = true;

            if (!silent)
            {
                if (AllowTileRequest)
                {
                    RequestTiles();
                }

                DispatchMapChangedEvent();
            }
        }

        public int NumExtraZoomLevels
        {
            get { return _numExtraZoomLevels; }
            set
            {
                // Only values above MaxExtraZoomLevels are rejected.
                if (value > MaxExtraZoomLevels)
                    throw new ArgumentException($"value ({value}) is higher than MaxExtraZoomLevels ({MaxExtraZoomLevels})");

                _numExtraZoomLevels = value;
            }
        }

        public TileProviderBase TileProvider
        {
            get { return _tileMap.TileProvider; }
            set
            {
                // MapReady fires only on the change from no provider to one.
                var firstProvider = _tileMap.TileProvider == null && value != null;

                _tileMap.TileProvider = value;

                if (value == null)
                    return;

                _tileMap.TileProvider.Stopped = false;
                // Each ZoomLevel assignment clamps again, requests tiles if allowed and raises
                // MapChanged.
                ZoomLevel = Math.Min(_level, _tileMap.TileProvider.MaxZoomLevel + NumExtraZoomLevels);
                ZoomLevel = Math.Max(_level, _tileMap.TileProvider.MinZoomLevel);

                if (firstProvider)
                {
                    MapReady?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ITileLoadPriorityStrategy TileLoadPriorityStrategy
        {
            get { return _tileMap.TileLoadPriorityStrategy; }
            set { _tileMap.TileLoadPriorityStrategy = value; }
        }

        public ITileReplacementStrategy TileReplacementStrategy
        {
            get { return _tileMap.TileReplacementStrategy; }
            set { _tileMap.TileReplacementStrategy = value; }
        }

        /// <summary>
        /// Undoes the fractional scale around the canvas center. Example: Width 800 and scale 2 map
        /// x=800 to 400 + 200 = 600, while x=400 stays 400. Y is flipped when map space is not
        /// inverted.
        /// </summary>
        public Double2 CanvasToMapSpace(Double2 p)
        {
            p *= (1 / CanvasSpaceScale);
            p.X -= ((Width / CanvasSpaceScale) - Width) * 0.5;
            p.Y -= ((Height / CanvasSpaceScale) - Height) * 0.5;

            var tl = _tileMap.TileProvider.GetTopLeftMapSpaceOfBoundingbox(GetMapSpaceBoundingBox());
            var offset = _tileMap.TileProvider.PixelOffsetMapSpace(tl, new Double2(p.X, p.Y * (_tileMap.TileProvider.MapSpaceHasInvertedY ? 1 : -1)), (int)Math.Floor(ZoomLevel));

            return offset;
        }

        /// <summary>
        /// An explicit level means the caller is drawing onto a tile, so the canvas scale is
        /// skipped.
        /// </summary>
        public Double2 MapToCanvasSpace(Double2 p, int level = -1)
        {
            int l = level < 0 ? (int)Math.Floor(ZoomLevel) : level;
            var tl = _tileMap.TileProvider.GetTopLeftMapSpaceOfBoundingbox(GetMapSpaceBoundingBox(level: l));
            var offset = _tileMap.TileProvider.GetPixelOffset(tl, p, l);

            // Only if not rendering as part of overlay to tile
            if (level < 0)
            {
                offset *= CanvasSpaceScale;
                offset.X -= ((Width * CanvasSpaceScale) - Width) * 0.5;
                offset.Y -= ((Height * CanvasSpaceScale) - Height) * 0.5;
            }

            return offset;
        }

        public void MoveMap(Double2 pixelOffset)
        {
            // Divides by CanvasSpaceScale to get pixels at the floored level, which
            // PixelOffsetMapSpace works in.
            var objectOffset = pixelOffset * (1 / CanvasSpaceScale);
            Center = _tileMap.TileProvider.PixelOffsetMapSpace(_center, objectOffset, (int)Math.Floor(ZoomLevel));
            this.DispatchMapChangedEvent();
        }

        public Double2 Center
        {
            get { return _center; }
            set
            {
                _center = (value);
                _sceneDirty = true;

                if (AllowTileRequest)
                {
                    RequestTiles();
                }

                DispatchMapChangedEvent();
            }
        }

        public void RequestTiles()
        {
            // Uses the same floored level plus draw offset that Draw reads, so requested and drawn
            // tiles match.
            _tileMap.UpdateMap(GetMapSpaceBoundingBox(), (int)Math.Floor(ZoomLevel + _levelDrawOffset), true);
        }

        public void Reset()
        {
            // Goes through the BoundingBox setter, so both center and zoom are set to fit the
            // provider's full extent.
            BoundingBox = new AABS(_tileMap.TileProvider.Min, _tileMap.TileProvider.Max);
        }

        public AABS GetMapSpaceBoundingBox(Double2? center = null, int level = -1)
        {
            if (center == null) center = Center;

            int l = level < 0 ? (int)Math.Floor(ZoomLevel) : level;

            var bbox = _tileMap.GetMapSpaceBoundingBox(center.Value, Width, Height, l);
            return bbox;
        }

        public AABS BoundingBox
        {
            get
            {
                var bbox = GetMapSpaceBoundingBox();
                return bbox;
            }
            set
            {
                var currentBbox = GetMapSpaceBoundingBox();
                // Sets the center first, and so requests tiles, before the zoom is changed.
                Center = value.Center;

                if (value.Size.Length() <= 0)
                {
                    // A zero-size box zooms fully in.
                    ZoomLevel = TileProvider.MaxZoomLevel;
                }
                else
                    ZoomLevel += (int)Math.Floor(Math.Log(currentBbox.Size.X / value.Size.X) * 1.44269504089);
            }
        }

        /// <summary>
        /// Sets provider and level without clamping, without resetting Stopped and without
        /// MapReady; only the Center assignment requests tiles, if allowed.
        /// </summary>
        public void InitializeRender(TileProviderBase tileProvider, double zoomLevel, Double2 center)
        {
            _tileMap.TileProvider = tileProvider;
            _level = zoomLevel;
            originalZoomLevel = zoomLevel;
            Center = center;
            originalCenter = center;
        }

        /// <summary>
        /// Turns p into unscaled canvas pixels relative to the canvas center, with y flipped unless
        /// map space is inverted, scales that, and moves oldCenter by the result. Example: Width
        /// 800, p.X 600 and scale 0.5 give a shift of 100 pixels.
        /// </summary>
        private Double2 NewCenterWithFixedPosition(double scale, Double2 p, Double2 oldCenter)
        {
            p *= (1 / CanvasSpaceScale);
            p.X -= ((Width / CanvasSpaceScale) - Width) * 0.5;
            p.Y -= ((Height / CanvasSpaceScale) - Height) * 0.5;

            Double2 p0;

            if (_tileMap.TileProvider.MapSpaceHasInvertedY)
            {
                p0 = new Double2(p.X - Width / 2, p.Y - Height / 2);
            }
            else
            {
                p0 = new Double2(p.X - Width / 2, Height / 2 - p.Y);
            }

            p0 *= scale;
            var offset = _tileMap.TileProvider.PixelOffsetMapSpace(oldCenter, p0, (int)Math.Floor(ZoomLevel));

            return offset;
        }

        /// <summary>
        /// 2 raised to the fractional part of the zoom. Example: ZoomLevel 5.5 gives about 1.414.
        /// </summary>
        public double CanvasSpaceScale => Math.Pow(2, ZoomLevel - Math.Floor(ZoomLevel));

        public void EndPinchZoom()
        {
            // Tile requests are re-enabled before the early return, even with no provider.
            AllowTileRequest = true;

            _numEvents++;

            if (TileProvider == null) return;

            TileProvider.Stopped = false;

            if (_startLevel != -1)
            {
                // Only zooming in past the start level splits tiles; zooming out leaves them.
                if (_startLevel < Math.Floor(ZoomLevel))
                {
                    _tileMap.SplitTilesToNewLevel(_startLevel, (uint)Math.Floor(ZoomLevel), GetMapSpaceBoundingBox());
                }

                // Clearing the snapshot makes the next Draw fetch tiles for the new level.
                _tilesDuringDraw = null;
                _startLevel = -1;
            }

            _sceneDirty = true;
            RequestTiles();
        }

        public void PinchZoom(double scale, Double2 origin)
        {
            // Off so the Center assignment below does not request tiles mid-gesture.
            AllowTileRequest = false;

            _numEvents++;

            if (TileProvider == null) return;

            if (_startLevel < 0)
            {
                _startLevel = (int)Math.Floor(ZoomLevel);
            }

            Double2 p = CanvasToMapSpace(origin);
            // The gesture scale is added as a level change. Example: scale 1.25 adds 0.25.
            _level += scale - 1;
            _level = Math.Min(_level, _tileMap.TileProvider.MaxZoomLevel + NumExtraZoomLevels);
            _level = Math.Max(_level, _tileMap.TileProvider.MinZoomLevel);

            var p2 = CanvasToMapSpace(origin);
            // Measures the map point under origin before and after the zoom and shifts the center
            // by the difference, so that point stays under the finger.
            Center = Center + p - p2;
        }

        public void AddOverlayElement(OverlayElementBase e)
        {
            lock (OverlayElements)
            {
                OverlayElements.Add(e);
            }

            _sceneDirty = true;
        }

        public void AddOverlayElement(List<OverlayElementBase> l)
        {
            lock (OverlayElements)
            {
                OverlayElements.AddRange(l);
            }

            _sceneDirty = true;
        }

        public void RemoveOverlayElement(OverlayElementBase e)
        {
            var result = false;

            lock (OverlayElements)
            {
                result = OverlayElements.Remove(e);
            }

            // Disposed only if it was actually in the list.
            if (result)
                e.Dispose();

            _sceneDirty = true;
        }

        public void RemoveOverlayElements(IEnumerable<OverlayElementBase> listRemove)
        {
            lock (OverlayElements)
            {
                foreach (var l in listRemove)
                {
                    // Unlike RemoveOverlayElement, this does not dispose the removed elements.
                    OverlayElements.Remove(l);
                }
            }

            _sceneDirty = true;
        }

        private void MapUpdated(object sender, TileBase e)
        {
            _sceneDirty = true;
        }

        public bool SceneDirty => _sceneDirty;

        /// <summary>
        /// Runs under the tile map lock and clears the dirty flag first, so changes made during the
        /// draw mark the scene dirty again.
        /// </summary>
        public void Draw(IRenderer renderer)
        {
            if (TileProvider == null) return;

            lock (_tileMap)
            {
                _sceneDirty = false;

                // Refreshes the tile set unless a pinch is in progress and a non-empty snapshot
                // exists.
                if (AllowTileRequest || _tilesDuringDraw == null || _tilesDuringDraw.Count == 0)
                {
                    _tilesDuringDraw = _tileMap.GetTilesForLevel((int)Math.Floor(ZoomLevel + _levelDrawOffset));
                }

                var quads = new List<TexturedQuad>();

                double l = Math.Pow(2, ZoomLevel - Math.Floor(ZoomLevel));
                var tl = _tileMap.TileProvider.GetTopLeftMapSpaceOfBoundingbox(GetMapSpaceBoundingBox());
                // Half of how far the scaled canvas exceeds the real one, used to scale around the
                // canvas center. Example: Width 800 and l 1.5 give 200.
                Double2 ps = new Double2((Width * l - Width) * 0.5, (Height * l - Height) * 0.5);

                foreach (var t in _tilesDuringDraw.Values)
                {
                    GpuTextureTile tile = t as GpuTextureTile;

                    // Only GPU texture tiles with a texture can be drawn; anything else throws.
                    if (tile == null)
                        throw new Exception("TileRender: tile is not GpuTextureTile");

                    if (tile.Quad.texture == null)
                        throw new Exception("TileRender: invalid tile, missing texture");

                    var mapPos = _tileMap.TileProvider.TileToMapSpace(t.Position3D);
                    var pixelOffset = _tileMap.TileProvider.GetPixelOffset(tl, mapPos, (int)ZoomLevel);

                    pixelOffset.X = pixelOffset.X * l - ps.X;
                    pixelOffset.Y = pixelOffset.Y * l - ps.Y;

                    // Tiles from other levels are drawn scaled. Example: ZoomLevel 5 and a tile at
                    // level 3 give 4 times TileSize.
                    float scale = (float)Math.Pow(2, ZoomLevel - tile.Level);
                    var quad = tile.GetClipSpaceQuad(scale * _tileMap.TileProvider.TileSize, (float)pixelOffset.X, (float)pixelOffset.Y, Width, Height);

                    quads.Add(quad);
                }

                // Draw overlay

                var twodMeshes = new List<Colored2DMeshBase>();
                var twodMeshesSdf = new List<Colored2DMeshBase>();
                var quadsOverlay = new List<TexturedQuad>();

                var bbox = GetMapSpaceBoundingBox();
                int elementsCulled = 0;
                float zOffset = -0.01f;

                // With level culling on, overlays are hidden at or below OverlayLevelCullingLevel.
                if ((OverlayLevelCulling == false) || ZoomLevel > OverlayLevelCullingLevel)
                {
                    lock (OverlayElements)
                    {
                        foreach (var overlayElement in OverlayElements)
                        {
                            if (overlayElement.Visible)
                            {
                                if (OverlayCulling && overlayElement.MapSpaceBoundingBox != null &&
                                    !bbox.Intersects(overlayElement.MapSpaceBoundingBox))
                                {
                                    elementsCulled++;
                                    continue;
                                }

                                double scale = 1;

                                var offset = _tileMap.TileProvider.GetPixelOffset(tl, overlayElement.Origin, (int)ZoomLevel);

                                offset.X = offset.X * l - ps.X;
                                offset.Y = offset.Y * l - ps.Y;

                                Float3x3 matrix;

                                if (overlayElement.ScaleWithZoom)
                                {
                                    // Grows or shrinks relative to the level the element was
                                    // authored at.
                                    scale = Math.Pow(2, ZoomLevel - overlayElement.OriginLevel);

                                    matrix = Float3x3.CreateScaling(new Float2((float)scale, (float)scale));
                                }
                                else
                                {
                                    matrix = Float3x3.CreateRotation((float)overlayElement.Rotation);
                                    matrix *= Float3x3.CreateScaling(new Float2((float)overlayElement.Size.Y, (float)overlayElement.Size.Y));
                                }

                                // Moves to the element's pixel position, then maps pixels to clip
                                // space with y flipped. Example: x=0 becomes -1 and x=Width
                                // becomes 1, y=0 becomes 1.
                                matrix *= Float3x3.CreateTranslation(new Float2((float)offset.X, (float)offset.Y));
                                matrix *= Float3x3.CreateScaling(new Float2((float)(2.0 / Width), (float)(-2.0 / Height)));
                                matrix *= Float3x3.CreateTranslation(new Float2(-1, 1f));

                                // zOffset is passed by reference through every element in turn.
                                overlayElement.AddTransformedMeshes(matrix,
                                    overlayElement.SdfMode ? twodMeshesSdf : twodMeshes, quadsOverlay, ref zOffset, renderer);
                            }
                        }
                    }
                }

                // Base tiles are submitted first, then plain meshes, SDF meshes and overlay quads.
                renderer.RenderQuads(quads.ToArray());
                renderer.Render2DMeshes(twodMeshes.ToArray(), false);
                renderer.Render2DMeshes(twodMeshesSdf.ToArray(), true);
                renderer.RenderQuads(quadsOverlay.ToArray());
            }
        }

        public List<OverlayElementBase> GetOverlayElements(Double2 mapSpacePoint, double uiToTilePixelScale)
        {
            lock (OverlayElements)
            {
                // Returns a copy made under the lock, so callers can iterate it while the list
                // changes.
                var result = OverlayElements.Where(o => o.ContainsPoint(mapSpacePoint, uiToTilePixelScale)).ToList();
                return result;
            }
        }
    }
}
