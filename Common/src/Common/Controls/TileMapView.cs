/*
 * Draws a tile map into a platform renderer view and moves it by touch or by animation. The
 * TileRender that holds the map's centre, zoom, tiles and overlays exists only after TileProvider
 * is assigned, and most members read it directly. Pan and pinch events from MultiTouchHandler move
 * and zoom it. Double taps and AnimateTo start a 500 ms eased move, and OnDisplay advances that
 * move on each frame while it draws. A 333 ms timer keeps frames and tile requests going between
 * touches. The gesture callback, overlay edits, AnimateTo and drawing all lock rendererView, so
 * they take turns on the TileRender.
 */
using System;
using System.Collections.Generic;
using Common.BitmapFont;
using Common.DependencyServices;
using Common.Overlay;
using Common.Utilities;
using Calbedex.Shared.Geometry2D;
using MR.Gestures;
using TileEngine.Base;
using TileEngine.Core;
using Xamarin.Forms;

namespace Common.Controls
{
    public class TileMapView : Xamarin.Forms.ContentView
    {
        /// <summary>
        /// Length of an animated move in milliseconds; OnDisplay compares the time since
        /// animationStart against it, and GetAnimationMultiplier divides by it.
        /// </summary>
        private const double ANIMATION_DURATION = 500.0;
        /// <summary>
        /// Counts timer ticks so that TimerRefresh re-requests tiles on every 30th tick, about
        /// every 10 seconds at 333 ms per tick.
        /// </summary>
        private int refreshCount;

        /// <summary>
        /// 	The handler called when a gesture is detected in the map view.
        /// </summary>
        public GestureCallback gestureHandler;
        private bool _fullHardwarePixelResolution;

        protected IRenderer renderer;
        protected MR.Gestures.ContentView rendererView;
        protected TextRenderer font;
        protected TileRender tileRender;
        protected MultiTouchHandler touchHandler;

        /// <summary>
        /// Size of rendererView in layout units, or 0 by 0 when there is no view; OnDisplay copies
        /// it into every overlay element before each frame.
        /// </summary>
        public Int2 ViewSizeUI
        {
            get { return new Int2((int) (rendererView?.Width ?? 0), (int) (rendererView?.Height ?? 0)); }
        }

        /// <summary>
        /// When gestureHandler returns false, the view skips its own pan and pinch handling for
        /// that event. OtherThanTappedDetected and StopAnimation have already run by then. A null
        /// handler counts as handled.
        /// </summary>
        public delegate bool GestureCallback(Double2 center, int fingers, Double2 panoffset, double scale);

        /// <summary>
        /// 	Returns whether map will render in full hardware pixel resolution. If set to true, you may experience poor framerate as rendering happens at a higher pixel count.
        /// </summary>
        /// <value><c>true</c> if full hardware pixel resolution; otherwise, <c>false</c>.</value>
        public bool FullHardwarePixelResolution
        {
            get { return _fullHardwarePixelResolution; }
            set
            {
                // The zoom is shifted by log2 of the scale change to keep the apparent map size.
                // For example, a physical scale of 3 gives 1.5 while the flag is off and 3 when it
                // is on, so turning it on adds one zoom level. TileProvider must already be set,
                // because ZoomLevel reads tileRender.
                var before = TileRenderPixelScale();
                _fullHardwarePixelResolution = value;
                ZoomLevel += Math.Log(TileRenderPixelScale() / before) / Math.Log(2);
            }
        }

        private DateTime animationStart = DateTime.Now;

        public event EventHandler<TapEventArgs> Tapped;
        public event EventHandler OtherThanTappedDetected;
        public event EventHandler TileRenderInitialized;
        public event EventHandler Animated;

        public TileMapView()
        {
            // NewInstance gives each map view its own renderer rather than a shared one.
            renderer = DependencyService.Get<IRenderer>(DependencyFetchTarget.NewInstance);
            // The returned view is what the renderer draws into, and OnDisplay is called with the
            // drawing rectangle for every frame it renders.
            rendererView = renderer.Init(_render => OnDisplay(renderer, _render), false);

            base.Content = rendererView;

            rendererView.Tapped += TileView_Tapped;

            // Every pan or pinch event counts as a non-tap gesture and cancels any running
            // animation before the map moves.
            touchHandler = new MultiTouchHandler((_center, _fingers, _offset, _scale) =>
            {
                OnOtherThanTappedGestureDetected();
                StopAnimation();
                if (gestureHandler?.Invoke(_center, _fingers, _offset, _scale) == false)
                {
                    return;
                }

                lock (rendererView)
                {
                    // Gesture offsets come in layout units and are multiplied into tile render
                    // pixels. For example, a 10-unit pan at scale 2 moves the map by 20.
                    var offset = TileRenderPixelScale();
                    var paneffect = _offset * offset;

                    if (_offset.Length() > 0)
                    {
                        tileRender?.MoveMap(paneffect);
                    }

                    // Scale changes within 0.001 of 1 are ignored so that pan jitter does not
                    // start a pinch. Once set, pinching stays true until OnDisplay ends the pinch.
                    if (Math.Abs(_scale - 1.0) > 0.001)
                    {
                        pinching = true;
                        tileRender?.PinchZoom(_scale, _center * offset);
                    }

                    renderer?.RequestRefresh();
                }
            }, rendererView);

            rendererView.DoubleTapped += (sender, e) =>
            {
                OnOtherThanTappedGestureDetected();
                // Centres on the tapped map point one zoom level deeper. AnimateTo caps that at
                // the provider's maximum.
                AnimateTo(new MapPosition(PixelToMapSpace(e.Center), ZoomLevel + 1.0));
                renderer.RequestRefresh();
            };

            font = new TextRenderer(renderer, "Common.BitmapFont.font.fnt");

            // Keeps refreshes and tile requests going when no touch arrives. When TimerRefresh
            // returns false, the Device timer stops.
            Device.StartTimer(new TimeSpan(0, 0, 0, 0, 333), TimerRefresh);
        }

        /// <summary>
        /// After Dispose the renderer is null. The timer then stops at its next tick,
        /// TileRenderPixelScale returns 1, and RequestRefresh does nothing. The finalizer also
        /// calls it.
        /// </summary>
        public void Dispose()
        {
            renderer?.Dispose();
            renderer = null;
        }

        ~TileMapView()
        {
            Dispose();
        }

        public void SetRendererVisibility(bool visible)
        {
            rendererView.IsVisible = visible;
        }

        private bool TimerRefresh()
        {
            if (renderer == null)
            {
                return false;
            }

            if (tileRender == null)
            {
                return true;
            }

            // A frame is requested only when the scene has changed and the view is shown, so a
            // hidden map stays idle.
            if (tileRender.SceneDirty && rendererView.IsVisible)
            {
                renderer.RequestRefresh();
            }

            // Post-increment makes the first tick, with count 0, request tiles at once, and then
            // every 30th tick after it.
            if (refreshCount++ % 30 == 0)
            {
                tileRender.RequestTiles();
            }

            return true;
        }

        public void RequestRefresh()
        {
            renderer?.RequestRefresh();
        }

        public void AddOverlayElement(OverlayElementBase element)
        {
            // The lock keeps the overlay list from changing while OnDisplay walks it. tileRender
            // must exist, so TileProvider has to be set first.
            lock (rendererView)
            {
                tileRender.AddOverlayElement(element);
            }
        }

        public void AddOverlayElement(List<OverlayElementBase> elements)
        {
            lock (rendererView)
            {
                tileRender.AddOverlayElement(elements);
            }
        }

        public void RemoveOverlayElement(List<OverlayElementBase> elements)
        {
            lock (rendererView)
            {
                tileRender.RemoveOverlayElements(elements);
            }
        }

        public void RemoveOverlayElement(OverlayElementBase element)
        {
            lock (rendererView)
            {
                tileRender.RemoveOverlayElement(element);
            }
        }

        public Double2 PixelToMapSpace(Point input)
        {
            // Layout point to canvas pixels, then to map space. For example, (100, 50) at scale 2
            // becomes (200, 100) before CanvasToMapSpace.
            var pixelSpace = new Double2(input.X, input.Y) * TileRenderPixelScale();
            return tileRender.CanvasToMapSpace(pixelSpace);
        }

        public Double2 MapToPixelSpace(Double2 input)
        {
            var pixelSpace = tileRender.MapToCanvasSpace(input, -1);
            return pixelSpace * TileRenderPixelScale();
        }


        public void AnimateTo(MapPosition destination, bool forceZoomChange = false)
        {
            // Taking the lock keeps OnDisplay from reading a start and end position that are only
            // half updated.
            lock (rendererView)
            {
                Animate = true;
                animationStart = DateTime.Now;
                animationStartPosition = new MapPosition(Center, ZoomLevel);
                // The capped zoom is written back into the caller's destination object, since
                // MapPosition is a mutable class.
                destination.ZoomLevel = Math.Min(destination.ZoomLevel, TileProvider.MaxZoomLevel);
                if (forceZoomChange)
                {
                    // This makes the move at least one level deeper than now. For example, at zoom
                    // 5 a destination zoom of 4 becomes 6.
                    destination.ZoomLevel = Math.Max(destination.ZoomLevel, ZoomLevel + 1);
                }

                animationEndPosition = destination;
            }

            RequestRefresh();
        }

        private void OnOtherThanTappedGestureDetected()
        {
            OtherThanTappedDetected?.Invoke(this, EventArgs.Empty);
        }

        private void TileView_Tapped(object sender, TapEventArgs e)
        {
            // Taps that FrameButton reports as consumed neither stop the animation nor raise
            // Tapped.
            if (FrameButton.TapAlreadyConsumed(e))
            {
                return;
            }

            StopAnimation();
            Tapped?.Invoke(this, e);
        }

        private void StopAnimation()
        {
            Animate = false;
        }

        protected virtual void OnDisplay(IRenderer renderer, Xamarin.Forms.Rectangle rect)
        {
            // Until TileProvider is assigned there is nothing to draw, and the frame is skipped.
            if (tileRender == null)
            {
                return;
            }

            lock (rendererView)
            {
                try
                {
                    renderer.Clear(1, 1, 1, true);

                    if (tileRender != null)
                    {
                        lock (tileRender.OverlayElements)
                        {
                            foreach (OverlayElementBase element in tileRender.OverlayElements)
                            {
                                element.ViewSize = ViewSizeUI;
                            }
                        }
                    }

                    int width = (int) rect.Width;
                    int height = (int) rect.Height;
                    // Tile render size is the drawing rectangle times the ratio of tile scale to
                    // physical scale. For example, with physical 4 and tile 2 the ratio is 0.5, so
                    // 1000 by 2000 becomes 500 by 1000. Any change in size requests new tiles.
                    var scale = TileRenderPixelScale() / this.renderer.PhysicalPixelScale();

                    if (tileRender.Width != (int) (width * scale) || tileRender.Height != (int) (height * scale))
                    {
                        tileRender.Width = (int) (width * scale);
                        tileRender.Height = (int) (height * scale);
                        tileRender.RequestTiles();
                    }

                    renderer.SetBlending(true);

                    tileRender.Draw(renderer);

                    tileRender.TileProvider?.TextureManager?.EndOfFrame();

                    if (Animate)
                    {
                        // Once 500 ms have passed, the map snaps exactly to the end position and
                        // the animation ends. Otherwise centre and zoom are interpolated from
                        // start to end.
                        var t = (DateTime.Now - animationStart).TotalMilliseconds;
                        if (t > ANIMATION_DURATION)
                        {
                            Center = animationEndPosition.Center;
                            ZoomLevel = animationEndPosition.ZoomLevel;
                            Animate = false;
                            animationStartPosition = null;
                        }
                        else if (animationStartPosition != null && animationEndPosition != null)
                        {
                            // The smoothstep curve 3f²−2f³ starts and ends slowly. At t = 125 ms f
                            // is 0.25, giving 0.15625, and at t = 250 ms it gives 0.5.
                            double multiplier = GetAnimationMultiplier(t);
                            double x = animationStartPosition.Center.X +
                                         multiplier * (animationEndPosition.Center.X -
                                                         animationStartPosition.Center.X);
                            double y = animationStartPosition.Center.Y +
                                         multiplier * (animationEndPosition.Center.Y -
                                                         animationStartPosition.Center.Y);
                            Center = new Double2(x, y);
                            ZoomLevel = animationStartPosition.ZoomLevel +
                                        multiplier * (animationEndPosition.ZoomLevel -
                                                        animationStartPosition.ZoomLevel);
                        }

                        Animated?.Invoke(this, EventArgs.Empty);
                    }

                    // The pinch is finished here, on the drawing path, when Tick returns false
                    // while a pinch is marked active.
                    if (!touchHandler.Tick() && pinching)
                    {
                        tileRender.EndPinchZoom();
                        pinching = false;
                    }

                    // Frames keep being requested for as long as the scene stays dirty.
                    if (tileRender.SceneDirty)
                    {
                        renderer.RequestRefresh();
                    }
                }
                catch (Exception)
                {
                    // A failure inside a frame is swallowed and another frame is requested, so
                    // drawing is tried again.
                    if (renderer != null)
                    {
                        renderer.RequestRefresh();
                    }
                }
            }
        }

        /// <summary>
        /// Set by the gesture callback when a pinch starts; cleared in OnDisplay after
        /// EndPinchZoom.
        /// </summary>
        private bool pinching;

        private double GetAnimationMultiplier(double t)
        {
            double fraction = t / ANIMATION_DURATION;
            return 3 * Math.Pow(fraction, 2) - 2 * Math.Pow(fraction, 3);
        }

        /// <summary>
        /// Outside full resolution, the physical scale is halved until it is below 3. So 2 stays 2,
        /// 3 becomes 1.5, 4 becomes 2 and 6 becomes 1.5. Without a renderer the result is 1.
        /// </summary>
        public double TileRenderPixelScale()
        {
            if (renderer == null)
            {
                return 1;
            }

            var scale = renderer.PhysicalPixelScale();
            if (!FullHardwarePixelResolution)
            {
                for (; scale >= 3; scale /= 2.0)
                {
                }
            }

            return scale;
        }

        private void InitTileRender()
        {
            TileProvider.TextureManager = new TextureManager(renderer);

            // Each provider assignment creates a fresh TextureManager and TileRender at zoom 0 on
            // the provider's centre. Width and Height are corrected by the first OnDisplay.
            // NumExtraZoomLevels is 1 + ceil(log2 scale), so scale 1 gives 1 and scale 1.5 or 2
            // gives 2.
            tileRender = new TileRender
            {
                Width = (int) WidthRequest,
                Height = (int) HeightRequest,
                TileProvider = TileProvider,
                NumExtraZoomLevels = 1 + (int) Math.Ceiling(Math.Log(TileRenderPixelScale()) / Math.Log(2)),
                Center = TileProvider.Center,
                ZoomLevel = 0
            };

            TileRenderInitialized?.Invoke(this, EventArgs.Empty);
        }

        private MapPosition animationStartPosition;

        private MapPosition animationEndPosition;

        /// <summary>
        /// Setting it requests a frame so that OnDisplay advances the move. Setting it to false
        /// leaves the map wherever the last frame put it.
        /// </summary>
        public bool Animate
        {
            get { return _Animate; }
            set
            {
                _Animate = value;

                OnPropertyChanged();
                renderer?.RequestRefresh();
            }
        }

        private bool _Animate;

        public TileEngine.TileProvider.TileProviderBase TileProvider
        {
            get { return _TileProvider; }
            // The value must be non-null, because InitTileRender reads its Center. Every
            // assignment resets the view to zoom 0.
            set
            {
                _TileProvider = value;
                InitTileRender();
            }
        }

        private TileEngine.TileProvider.TileProviderBase _TileProvider;

        /// <summary>
        /// Center and ZoomLevel pass straight to tileRender, so both need TileProvider set first.
        /// </summary>
        public Double2 Center
        {
            get { return tileRender.Center; }
            set { tileRender.Center = value; }
        }

        public double ZoomLevel
        {
            get { return tileRender.ZoomLevel; }
            set { tileRender.ZoomLevel = value; }
        }

        public MapPosition Position
        {
            get { return new MapPosition(Center, ZoomLevel); }
            set
            {
                // A null position is ignored and leaves the map as it is.
                if (value == null)
                {
                    return;
                }

                Center = value.Center;
                ZoomLevel = value.ZoomLevel;
            }
        }
    }

    public class MapPosition
    {
        public Double2 Center;

        public double ZoomLevel;

        public MapPosition(Double2 center, double zoomLevel)
        {
            Center = center;
            ZoomLevel = zoomLevel;
        }

        /// <summary>
        /// Takes the larger of the latitude span over 180 and the longitude span over 360, halves
        /// it, and returns −log2 of that. Math.Log(e, 2) turns the natural log into log2. For
        /// example, 90° of latitude gives 0.5, halved to 0.25, which gives zoom 2.
        /// </summary>
        public static double ZoomFromLatLongSpan(double minLat, double maxLat, double minLon, double maxLon)
        {
            double latSpan = (maxLat - minLat) / 180;
            double lonSpan = (maxLon - minLon) / 360;
            return -Math.Log(latSpan > lonSpan ? latSpan / 2 : lonSpan / 2) *
                   Math.Log(2.718281828459045, 2.0);
        }
    }
}
