/*
 * Hosts a touch-driven renderer that draws either a cube-mapped panorama or, in free mode, a
 * progressively rendered 3D scene. Touches become camera rotation, movement, zoom, picking and
 * gizmo input. The constructor wires a renderer, one shared ViewController, a MultiTouchHandler
 * and three gizmos, all of which read and write that same controller, so heading, pitch, field of
 * view and eye position stay consistent. Touch handlers and public calls only change state or set
 * flags and then request a refresh. Drawing, panorama picking, GPU buffer disposal and screenshots
 * all happen later in OnDisplay. Positions given to callers include RenderOffset, while the
 * controller works relative to it.
 */
using System;
using Common.DependencyServices;
using Common.Utilities;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using MR.Gestures;
using Xamarin.Forms;
using ContentView = MR.Gestures.ContentView;
using StackLayout = Xamarin.Forms.StackLayout;
using Grid = Xamarin.Forms.Grid;
using System.Linq;
using System.Collections.Generic;
using Calbedex.Shared.Util;
using Viewing = Calbedex.Shared.Geometry3D.Viewing;
using Double2 = Calbedex.Shared.Geometry2D.Double2;
using System.IO;
using System.Threading.Tasks;
using Common.BitmapFont;
using Common.BimEngine;
using static Common.BimEngine.Loader;

namespace Common.Controls
{
    public class ThreeDView : Xamarin.Forms.ContentView
    {
        private IRenderer renderer;
        private ContentView rendererView;
        private MultiTouchHandler panner;
        /// <summary>
        /// Null when the renderer could not create a scene renderer; CanFreeMode then stays false,
        /// and SetPosition, SetScene and SetMeasure return early.
        /// </summary>
        public ISceneRenderer engine;
        private ProgressiveHandler progressive;
        private ViewController controller;
        /// <summary>
        /// Identifies the scene loaded into the engine; SetScene compares against it to skip
        /// reloading the same scene.
        /// </summary>
        private int sceneID;

        private CutGizmo cutGizmo;
        private CutGizmo axisMeasureGizmo;
        private Measure3DGizmo measureGizmo;
        public bool DisplayMeasurementsAsMetric = false;

        /// <summary>
        /// Points collected while measuring; UpdateMeasureGizmo appends to it and SetMeasure(false)
        /// replaces it with an empty list.
        /// </summary>
        private List<Float3> measurePoints = new List<Float3>();

        public bool PickingEnabled { get; set; } = true;
        /// <summary>
        /// 0 means nothing is selected; in panorama mode the ID comes from the low 24 bits of a
        /// pixel, and 0xFFFFFF is turned into 0.
        /// </summary>
        public int SelectedID { get; set; }
        /// <summary>
        /// A pending panorama tap in logical pixels; the tap handler sets it and the next panorama
        /// OnDisplay with an ID texture resolves it and resets it to null.
        /// </summary>
        private Point? screenPickPosition;

        /// <summary>
        /// The six colour faces of the current panorama, or of the embedded sky in free mode.
        /// </summary>
        private Texture cubeTexture;
        /// <summary>
        /// An optional second cube whose pixel colours encode element IDs; it is null when fewer
        /// than seven streams were loaded.
        /// </summary>
        private Texture cubeIDTexture;
        private bool _CubeIsLoading;

        public bool CubeIsLoading { get => _CubeIsLoading;
            set { _CubeIsLoading = value;
                OnPropertyChanged("CubeIsLoading");
                OnPropertyChanged("IsLoading");
            } }
        /// <summary>
        /// The spinner overlay in GetViewContent binds to this, so it only shows while a panorama
        /// download runs outside free mode.
        /// </summary>
        public bool IsLoading => CubeIsLoading && !FreeMode;

        public Double3 ClickDirection { get; private set; }
        public Double3 ClickPosition { get; private set; }

        public Double3 CameraDirection
        {
            get => controller.GetViewDirection();
            set => controller.SetViewDirection(value);
        }

        public bool CanFreeMode { get; private set; }

        private bool _FreeMode;
        private bool takeScreenshot;
        private bool disposeGPUBuffers;
        /// <summary>
        /// Identifies the loaded cube set: either the summed hash codes of its URLs or the fixed
        /// 12345678 for the embedded sky, so a repeated load of the same set returns early.
        /// </summary>
        private int currentCubeHash = 0;
        private SimpleHttpClient cubedownloader = new SimpleHttpClient();

        public bool FreeMode { get => this._FreeMode;
            set { if (value != this._FreeMode)
                {
                    // Switching modes resets FieldOfViewY, because panorama pinching changes it
                    // while free-mode pinching moves the eye instead.
                    this._FreeMode = value;
                    this.ResetFOV();

                    if(this._FreeMode)
                    {
                        // Entering free mode drops pending panorama downloads; free mode draws the
                        // embedded sky instead.
                        cubedownloader.CancelPendingRequests();
                    }

                    OnPropertyChanged("FreeMode");
                    OnPropertyChanged("IsLoading");
                    RequestRefresh(true);
                }
            } }

        public bool AllowElevationControl { get; set; }

        public double? FieldOfViewY => this.controller?.FieldOfViewY;

        public void SetPosition(Double3 pos)
        {
            if (engine == null) return;
            this.ResetFOV();
            // The controller stores the eye relative to RenderOffset, so the absolute position is
            // shifted here and shifted back when Moved is raised.
            controller.EyePos = pos - controller.RenderOffset;
            if (FreeMode)
                progressive.ForceNewFrame();
        }

        /// <summary>
        /// Pixel area of the previous frame; OnDisplay resets progressive rendering when the area
        /// changes.
        /// </summary>
        int lastsize = 1;
        public void SetScene(int sceneID, LoadedModelData modeldata)
        {
            if (engine == null) return;
            // OnDisplay holds the same lock while drawing free mode, so nodes are not swapped in
            // the middle of a frame.
            lock (engine)
            {
                // RenderOffset is updated even for the current scene; only a different sceneID
                // reloads the nodes.
                controller.RenderOffset = modeldata.RenderOffset;

                if (sceneID != this.sceneID)
                {
                    this.sceneID = sceneID;
                    // Old GPU buffers are released before the new node list replaces the old one.
                    engine.DisposeGPUBuffers();
                    engine.Nodes = modeldata.Nodes;

                    if (modeldata.SDFFileName != null)
                    {
                        this.engine.SetSDFData(modeldata.World2SDF, modeldata.SDFFileName);
                    }

                    progressive.Reset();
                    progressive.ForceNewFrame();
                }
            }
        }
        
        public event EventHandler<byte[]> ScreenshotTaken;
        public event EventHandler<Double2> Rotated;
        public event EventHandler<Double3> Moved;
        public event EventHandler<Point?> Tapped;
        public event EventHandler<int> ElementSelected;
        public event Action FreeFilesDeleted;
        public event EventHandler GPUBuffersDisposed;

        private void ResetFOV()
        {
            // This is the starting vertical field of view; panorama pinching then keeps it within
            // 0.5 to 1.7.
            controller.FieldOfViewY = 1.3;
        }

        public void TakeScreenshot()
        {
            // Only sets a flag: the next OnDisplay encodes the backbuffer as JPEG after drawing,
            // without gizmos, and raises ScreenshotTaken.
            takeScreenshot = true;
            RequestRefresh(false);
        }

        public void DisposeGPUBuffers()
        {
            // Deferred like screenshots; the next OnDisplay releases the buffers, raises
            // GPUBuffersDisposed and draws nothing in that frame.
            disposeGPUBuffers = true;
            RequestRefresh(false);
        }

        public ThreeDView(Action<bool> engineReady)
        {
            BackgroundColor = Color.FromHex("#C8C7CC");

            // NewInstance gives every view its own renderer, which Dispose later releases.
            renderer = DependencyService.Get<IRenderer>(DependencyFetchTarget.NewInstance);

            rendererView = renderer.Init(OnDisplay, true);
            controller = new ViewController();

            Content = GetViewContent();

            // The scene renderer is created inside the renderer's context; engineReady reports
            // whether that worked.
            renderer.RunInContext(() =>
            {
                engine = renderer.CreateSceneRenderer();
                if (engine != null)
                {
                    CanFreeMode = true;

                    engine.Set(controller);
                    this.progressive = new ProgressiveHandler(this.renderer, controller, this.engine);
                    this.progressive.FileNotFound += (a, b) => this.FreeFilesDeleted?.Invoke();
                }
                engineReady?.Invoke(engine != null);
            });

            this.panner = new MultiTouchHandler((center, fingers, offset, scale) =>
            {
                bool moveCamera = false;
                var posNudge = Double3.Zero;
                if (offset.Length() > 0.01)
                {
                    // One finger always rotates, and in panorama mode every drag rotates, because
                    // the eye cannot move there.
                    if (fingers == 1 || !FreeMode)
                    {
                        // The width cancels out, so rotation is offset × FieldOfViewY / height;
                        // for example, a 100-pixel drag with FieldOfViewY 1.3 on an 800-pixel-high
                        // view turns Heading by about 0.16.
                        this.controller.Heading -= offset.X * this.controller.FieldOfViewY * rendererView.Width / rendererView.Height / rendererView.Width;
                        // The same scale applies vertically, and Pitch is clamped to ±1.4.
                        this.controller.Pitch = Math.Max(-1.4, Math.Min(1.4, this.controller.Pitch - offset.Y * this.controller.FieldOfViewY / rendererView.Height));
                        moveCamera = true;
                    }
                    else if (FreeMode)
                    {
                        // Two-finger drags in free mode slide the eye in the view plane, using
                        // right = world up × view direction, at 0.02 per pixel; for example, a
                        // 50-pixel horizontal drag moves the eye 1.0 along right.
                        var right = Double3.Cross(new Double3(0,1,0), this.controller.GetViewDirection()).Normalize();
                        var up = Double3.Cross(right, this.controller.GetViewDirection()).Normalize();
                        posNudge -= right * offset.X * 0.02 + up * offset.Y * 0.02;
                    }
                }

                if (Math.Abs(scale - 1) > 0.001)
                {
                    if (FreeMode)
                    {
                        // Pinch scale 1.1 gives -(1 - 1.1) × 4 = +0.4 times the view direction, so
                        // spreading the fingers moves toward where the camera looks.
                        posNudge -= this.controller.GetViewDirection() * (1-scale) * 4;
                    }
                    else
                    {
                        // For example, FieldOfViewY 1.3 at scale 1.3 becomes 1.0; the result is
                        // clamped to 0.5–1.7.
                        this.controller.FieldOfViewY = Math.Max(0.5, Math.Min(1.7, this.controller.FieldOfViewY / scale));
                    }
                }

                // The vertical part is dropped after the pan and pinch contributions have been
                // summed.
                if (!AllowElevationControl)
                    posNudge.Y = 0;

                if (posNudge.Length() > 0)
                {
                    controller.EyePos += posNudge;
                    Moved?.Invoke(this, controller.EyePos + controller.RenderOffset);
                }

                if (moveCamera)
                {
                    this.Rotated?.Invoke(this, new Double2(controller.Heading, controller.Pitch));
                }

                // Calls with sceneChanged true, so in free mode every gesture step forces a new
                // progressive frame.
                RequestRefresh();
            }, rendererView);

            this.cutGizmo = new CutGizmo("Common.Resources.CutGizmo.png", renderer, controller, rendererView, gizmo =>
            {
                // Camera panning is disabled while the gizmo itself is being dragged.
                panner.Disabled = gizmo.ActiveTouchMovement;
                if (gizmo.Position != null)
                {
                    // Each gizmo update pushes its current plane to the engine.
                    this.engine.SetClipPlane(gizmo.GetClipPlane(), true);
                    this.Rotated?.Invoke(this, new Double2(0, 0));
                    progressive.ForceNewFrame();
                }
            });

            // This gizmo uses the CutGizmo type but sets no clip plane; its updates only redraw.
            this.axisMeasureGizmo = new CutGizmo("Common.Resources.MeasureGizmo.png", renderer, controller, rendererView, gizmo =>
            {
                panner.Disabled = gizmo.ActiveTouchMovement;
                if (gizmo.Position != null)
                {
                    this.Rotated?.Invoke(this, new Double2(0, 0));
                    progressive.ForceNewFrame();
                }
            });

            this.measureGizmo = new Measure3DGizmo(this.renderer, this.progressive, this.controller, this.rendererView, this.UpdateMeasureGizmo);

            rendererView.Tapped += (xe, e) =>
            {
                if (e.Cancelled) return;
                if (FrameButton.TapAlreadyConsumed(e))
                    return;

                this.ClickDirection = this.controller.GetPixelDirection(new Double2(e.Center.X, e.Center.Y),
                    new Double2(this.rendererView.Width, this.rendererView.Height));

                // While an element is selected, a tap only raises Tapped with null and does no new
                // pick.
                if (this.SelectedID > 0)
                {
                    Tapped?.Invoke(this, null);
                    return;
                }
                Tapped?.Invoke(this, e.Center);

                if (FreeMode)
                {
                    if (this.PickingEnabled)
                    {
                        // Picking takes physical pixels, so the logical tap point is scaled; the
                        // result arrives later in the callback.
                        this.controller.Pick(renderer, engine, new Double2(e.Center.X * this.renderer.PhysicalPixelScale(), e.Center.Y * this.renderer.PhysicalPixelScale()),
                            x =>
                            {
                                this.SelectedID = this.controller.PickID;

                                if (this.controller.PickID > 0)
                                {
                                    // PickPosition is relative to RenderOffset, so the offset is
                                    // added back for callers.
                                    this.ClickPosition = this.controller.PickPosition + this.controller.RenderOffset;
                                    this.ElementSelected?.Invoke(this, this.controller.PickID);
                                }
                            });
                    }
                }
                else
                {
                    // Panorama picking needs a draw pass with the ID texture, so the tap is stored
                    // and resolved in OnDisplay.
                    this.screenPickPosition = e.Center;
                    this.RequestRefresh();
                }
            };
        }

        ~ThreeDView()
        {
            Dispose();
        }

        public void SetRendererVisibility(bool visible)
        {
            this.rendererView.IsVisible = visible;
        }

        /// <summary>
        /// The finalizer also calls this; both fields are nulled, so repeated calls do nothing and
        /// OnDisplay stops drawing.
        /// </summary>
        public void Dispose()
        {
            this.engine?.DisposeGPUBuffers();
            this.engine = null;
            this.renderer?.Dispose();
            this.renderer = null;
        }

        View GetViewContent()
        {
            var activityIndicator = new ActivityIndicator
            {
                BackgroundColor = Color.Transparent,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            var layout = new Xamarin.Forms.StackLayout
            {
                BackgroundColor = new Color(255, 255, 255, 0.7)
            };
            // The binding context is this view, so IsLoading here is the view's own property.
            layout.SetBinding(Xamarin.Forms.StackLayout.IsVisibleProperty, "IsLoading");
            layout.BindingContext = this;

            layout.Children.Add(activityIndicator);

            var grid = new Xamarin.Forms.Grid
            {
	            HorizontalOptions = LayoutOptions.FillAndExpand,
	            VerticalOptions = LayoutOptions.FillAndExpand,
	            Children =
	            {
	                this.rendererView,
	                layout
	            }
            };

            return grid;
        }

        public void DeselectElement(bool refresh = true)
        {
            // Any pending panorama pick is cleared even when nothing is selected.
            screenPickPosition = null;
            if (SelectedID > 0)
            {
                SelectedID = 0;
                if (refresh)
                    RequestRefresh();
            }
        }

        public void CutAtSelection(bool enabled)
        {
            // Cutting needs a picked element; without one, the plane is sent disabled and the
            // gizmo is hidden.
            enabled = enabled && controller.PickID > 0;

            // With d = -0.1 - n·p, the negated plane is zero where n·(x - p) = 0.1, that is, 0.1
            // along the pick normal from the picked point.
            var d = (float)-0.1 - (float)this.controller.PickNormal.Dot(this.controller.PickPosition);
            this.engine.SetClipPlane(-new Float4((float)controller.PickNormal.X, (float)controller.PickNormal.Y, (float)controller.PickNormal.Z, d), enabled);
            this.cutGizmo.Position = enabled == false ? (Double3?)null : this.controller.PickPosition;
            this.cutGizmo.Normal = this.controller.PickNormal;

            progressive.ForceNewFrame();
        }

        public void MeasureAxes(bool enabled)
        {
            this.axisMeasureGizmo.Position = enabled == false ? (Double3?)null : this.controller.EyePos;
        }

        public void LoadCubeTextures(List<string> urls)
        {
            // The set is identified by the sum of URL hash codes, so the same URLs in any order
            // count as the same set.
            var hash = 0;
            foreach (var url in urls)
            {
                hash += url.GetHashCode();
            }

            if (this.currentCubeHash == hash) {
                this.cubedownloader.CancelPendingRequests();
                this.CubeIsLoading = false;
                return;
            }

            this.cubedownloader.CancelPendingRequests();
            this.CubeIsLoading = true;

            this.cubedownloader.DownloadMemoryAsync(urls.Select(Utilities.Utilities.HTTPSify), true,
            streams =>
            {
                this.CubeTexLoaded(streams, urls, hash);
            },
            ex =>
            {
                // Cancellation leaves CubeIsLoading unchanged; it comes from a newer request or
                // from entering free mode, where IsLoading is false anyway. Other failures clear
                // the flag.
                if (ex is System.OperationCanceledException || ex is TaskCanceledException)
                {
                    return;
                }

                this.CubeIsLoading = false;
            });
        }

        private void LoadBackgroundCubeTextures()
        {
            // The fixed hash marks the embedded sky, so it is built once and then reused every
            // free-mode frame until panorama textures replace it.
            var hash = 12345678;
            if (this.currentCubeHash == hash)
            {
                return;
            }

            var sides = new[] {"xpos", "xneg", "ypos", "yneg", "zpos", "zneg"};

            // Six embedded faces and no ID cube, so sky pixels never yield element IDs.
            var streams = sides.Select(x => BitmapFontLoader.GetEmbeddedResource("Common.Resources.sky_" + x + ".jpg")).ToArray();
            this.CubeTexLoaded(streams, sides.ToList(), hash);
        }

        private void CubeTexLoaded(Stream[] streams, List<string> urls, int hash)
        {
            var oldTexture = cubeTexture;
            var oldIDTexture = cubeIDTexture;

            // The first six streams are the colour faces and any after them form the ID cube;
            // urls[0] and urls[6] go with the respective cubes.
            this.cubeTexture = renderer.CreateCubeTexture(streams.Take(6).ToArray(), urls[0]);
            this.cubeIDTexture = streams.Length > 6 ? renderer.CreateCubeTexture(streams.Skip(6).ToArray(), urls[6]) : null;
            this.currentCubeHash = hash;
            CubeIsLoading = false;
            
            RequestRefresh();

            // Old textures are disposed only after the new ones are installed and a redraw is
            // requested.
            oldTexture?.Dispose();
            oldIDTexture?.Dispose();
        }

       private void OnDisplay(Xamarin.Forms.Rectangle rect)
        {
	        var width = (int)rect.Width;
	        var height = (int)rect.Height;

	        if (width * height <= 0)
		        return;

	        // A change in pixel area resets progressive rendering.
	        if (width * height != lastsize)
                this.progressive?.Reset();
            lastsize = width * height;

            if (this.disposeGPUBuffers)
            {
                this.disposeGPUBuffers = false;

                this.engine?.DisposeGPUBuffers();
                this.GPUBuffersDisposed?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (this.renderer == null)
                return;

            if (FreeMode)
            {
                if(engine != null)
                {
                    lock (engine)
                    {
                        LoadBackgroundCubeTextures();

                        // The background callback draws the sky quad for the current heading,
                        // pitch and field of view.
                        this.progressive.OnDisplay(rect, () =>
                        {
                            var quad = GetQuad();

                            this.renderer?.RenderCubeQuad(quad, null, Float4.Zero, Float4.Zero, false);
                        });

                        // The measure gizmo becomes usable only once the CPU G-buffer reports
                        // ready.
                        if (this.measureGizmo.IsVisible)
                            this.measureGizmo.Enabled = this.progressive.GBuffer?.IsReady() ?? false;

                        // Gizmos are left out of frames that will become screenshots.
                        if (!takeScreenshot)
                        {
                            this.cutGizmo.Render(this.renderer);
                            this.axisMeasureGizmo.Render(this.renderer);
                            this.measureGizmo.Render(this.renderer, measurePoints, this.DisplayMeasurementsAsMetric);
                        }
                    }
                }
            }
            else
            {
                if (!CubeIsLoading && cubeTexture != null)
                {
                    var quad = GetQuad();

                    if (screenPickPosition != null && cubeIDTexture != null)
                    {
                        var x = (int) (screenPickPosition.Value.X * this.renderer.PhysicalPixelScale());
                        var y = (int) (screenPickPosition.Value.Y * this.renderer.PhysicalPixelScale());

                        screenPickPosition = null;

                        // The ID cube is drawn into the backbuffer and the tapped pixel is read
                        // back; the full-screen panorama drawn below then covers it.
                        quad.texture = cubeIDTexture;
                        renderer.RenderCubeQuad(quad, null, Float4.Zero, Float4.Zero, true);
                        quad.texture = cubeTexture;

                        var pixel = renderer.ReadBackbuffer(x, y);
                        // The low 24 bits hold the element ID, and 0xFFFFFF means no element, so
                        // it becomes 0.
                        var id = (int) (pixel & 0xFFFFFF);
                        SelectedID = id;
                        if (SelectedID >= 0xFFFFFF)
                        {
                            SelectedID = 0;
                        }

                        ElementSelected?.Invoke(this, SelectedID);
                    }

                    if (SelectedID > 0)
                    {
                        // The selected ID is split into RGB for RenderCubeQuad together with the
                        // ID cube; for example, 0x012345 becomes (1, 0x23, 0x45) / 255.
                        var highlight = new Float4(0.88235295f, 0.94117647f, 0.8f, 1);
                        renderer.RenderCubeQuad(quad, cubeIDTexture,
                            new Float4((SelectedID >> 16) / 255f, ((SelectedID & 0x00FF00) >> 8) / 255f, (SelectedID & 0x0000FF) / 255f, 0), highlight, false);
                    }
                    else
                    {
                        renderer.RenderCubeQuad(quad, null, Float4.Zero, Float4.Zero, false);
                    }
                }
                else
                {
                    // The view is cleared while the panorama is loading or missing.
                    renderer.Clear(1,1,1,false);
                }
            }

            // The panner ticks every frame in both modes.
            this.panner.Tick();

            if (this.takeScreenshot)
            {
                this.takeScreenshot = false;
                var bytes = renderer.BackbufferToJpeg();

                this.ScreenshotTaken?.Invoke(this, bytes);
            }
        }

        public void RequestRefresh(bool sceneChanged = true)
        {
            // In free mode a scene change forces a new progressive frame; every other case only
            // asks the renderer to redraw.
            if (FreeMode && sceneChanged)
            {
                this.progressive.ForceNewFrame();
            }
	        else
            {
                this.renderer?.RequestRefresh();
            }
        }

        private TexturedQuad GetQuad()
        {
            var ctrl = this.controller;

            // Negated heading and pitch give the centre of the visible texture window, and its
            // width and height are the horizontal and vertical fields of view.
            var h = (float)-ctrl.Heading;
            var v = (float)-ctrl.Pitch;
            var fy = (float)ctrl.FieldOfViewY;
            var aspect = (float)(this.rendererView.Width / this.rendererView.Height);

            // The horizontal field of view comes from converting FieldOfViewY to zoom, dividing by
            // aspect and converting back.
            var fovx = (float)Viewing.ZoomToFov(Viewing.FovToZoom(fy) / aspect);

            return new TexturedQuad
            {
                x1 = -1, x2 = 1, y1 = -1f, y2 = 1f,
                u1 = h - fovx / 2, u2 = h + fovx / 2,
                v1 = v - fy / 2, v2 = v + fy / 2,
                texture = this.cubeTexture
            };
        }

        public Double3 GetModelCenterPoint()
        {
            Double3 pos = new Double3();
            if (this.engine?.Nodes != null && this.engine.Nodes.Count > 0)
            {
                var avgPos = new Float3();
                float addN = 0;
                foreach (var node in this.engine.Nodes)
                {
                    avgPos += node.WorldBoundingSphere.Center;
                    addN += 1;
                }

                // For example, centres (0,0,0) and (2,4,0) average to (1,2,0), and then
                // RenderOffset is added; an empty or missing node list gives the zero vector.
                pos = controller.RenderOffset + (avgPos * (1f / addN)).ToDouble3();
            }
            return pos;
        }

        public void StartMeasuring()
        {
            this.SetMeasure(true);
        }

        public void StopMeasuring()
        {
            this.SetMeasure(false);
            this.MeasureAxes(false);
        }

        private void SetMeasure(bool enabled)
        {
            if (this.renderer == null || this.engine == null)
            {
                return;
            }

            // This is the screen centre in physical pixels.
            var pos = new Double2(renderer.PhysicalPixelScale() * this.rendererView.Width / 2, renderer.PhysicalPixelScale() * this.rendererView.Height / 2);

            // The pick at the screen centre places the measure gizmo later; when disabling, the
            // callback hides it.
            this.controller.Pick(renderer, engine, pos, r =>
            {
                enabled = enabled && this.controller.PickID > 0;
                this.measureGizmo.Position = enabled == false ? (Double3?)null : this.controller.PickPosition;
                this.RequestRefresh(false);
            });

            if (enabled)
            {
                // The far plane is 40 while measuring and 1000 otherwise.
                this.controller.Far = 40d;
                this.measureGizmo.Enabled = false;
                // A fresh CPU G-buffer is attached and a new frame is forced so it can fill; the
                // gizmo stays disabled until OnDisplay sees the buffer ready.
                this.progressive.GBuffer = new CPUGBuffer();
                this.progressive.ForceNewFrame();
            }
            else
            {
                this.controller.Far = 1000d;

                if (this.progressive?.GBuffer != null)
                {
                    this.progressive.GBuffer = null;
                }
                this.measurePoints = new List<Float3>();
                this.measureGizmo.Position = null;
                this.measureGizmo.SnapUIPixelPosition = null;
            }
        }

        private void UpdateMeasureGizmo(Measure3DGizmo gizmo, Measure3DGizmo.GizmoAction action)
        {
            panner.Disabled = gizmo.ActiveTouchMovement;
            if (gizmo.Position != null)
            {
                // Requires progressive.GBuffer to be set, as SetMeasure(true) does.
                var hasCPUGBuf = this.progressive.GBuffer.IsReady();

                var snapPos = gizmo.UIPixelPosition.Value * this.renderer.PhysicalPixelScale();

                if (hasCPUGBuf)
                {
                    // The snap radius is 6 logical pixels expressed in physical pixels; the
                    // snapped point is converted back to logical pixels for display.
                    snapPos = this.progressive.GBuffer.Snap(snapPos, (int)(6 * this.renderer.PhysicalPixelScale()));
                    gizmo.SnapUIPixelPosition = snapPos * (1 / this.renderer.PhysicalPixelScale());

                    // Only non-negative snapped coordinates are sampled.
                    if (action == Measure3DGizmo.GizmoAction.Measure && snapPos.X >= 0 && snapPos.Y >= 0)
                    {
                        var pix = this.progressive.GBuffer.Sample(snapPos);
                        if (pix.LowID > 0)
                        {
                            // A point within 0.01 of the last one is not added; for example,
                            // (1.005,0,0) after (1,0,0) is skipped.
                            if (!this.measurePoints.Any() || (this.measurePoints.Any() && (pix.Position - measurePoints.Last()).Length() > 0.01))
                            {
                                this.measurePoints.Add(pix.Position);
                            }
                        }
                    }
                }

                this.Rotated?.Invoke(this, new Double2(0, 0));
                this.RequestRefresh(false);
            }
        }
    }
}
