/*
 * Runs an AR session on top of a platform AR service and a renderer. Init builds a Controller
 * camera, a Rendering and a MappingUpdater that share that camera, loads room data, starts
 * alignment and returns the gesture-enabled view. The renderer then calls OnDisplay every frame:
 * it pulls the camera texture, draws, advances multitouch gestures, delivers pending screenshots
 * and asks for the next refresh while connected. OnPause and OnResume toggle isConnected and
 * paused, and OnDisplay, OnPause and OnMultiTouchGesture guard that shared state with a lock on
 * the renderer view. IsARAvailable must succeed before Init, or Init reports NotAvailable and
 * returns null.
 */
using System;
using System.Collections.Generic;
using BIMProxy;
using Common.BimEngine;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using MR.Gestures;
using Xamarin.Forms;

namespace Common.AR
{
    public class AugmentedReality
    {
        private static IAugmentedRealityService _AR;
        /// <summary>
        /// Fetched lazily as a new instance and kept in a static, so every AugmentedReality object
        /// shares one service; only IsSupported checks it for null.
        /// </summary>
        static private IAugmentedRealityService AR { get { return _AR ?? (_AR = DependencyService.Get<IAugmentedRealityService>(DependencyFetchTarget.NewInstance)); } }

        /// <summary>
        /// Set only by IsARAvailable's callbacks; Init refuses to start while it is false.
        /// </summary>
        private bool isAvailable = false;
        /// <summary>
        /// True between a successful Init and Stop; until then OnResume only resumes the service.
        /// </summary>
        private bool isReady = false;
        /// <summary>
        /// OnDisplay pulls camera frames and requests the next refresh only while this is true, so
        /// clearing it in OnPause ends the frame loop.
        /// </summary>
        private bool isConnected = false;

        /// <summary>
        /// Pan position accumulated during a gesture; a length under 0.02 counts as no pan in
        /// progress, and it is reset to zero when the gesture ends.
        /// </summary>
        private Calbedex.Shared.Geometry2D.Double2 lastPanPos = Double2.Zero;

        private IRenderer renderer;
        private MR.Gestures.ContentView rendererView;

        private ARMultiTouchHandler touchHandler;
        /// <summary>
        /// Set by every multitouch callback and cleared in OnDisplay once touchHandler.Tick returns
        /// false.
        /// </summary>
        private bool handlingGesture = false;

        private Rendering rendering;
        private Controller controller;
        private MappingUpdater mapping;

        private Action<ARStatus> sendMessage;
        private Action<PickInfo> onPick;
        private Action<byte[]> onScreenshotTaken;
        private Action manualAlignmentStarted;

        /// <summary>
        /// Null until Init runs, then replaced on every mapping status event.
        /// </summary>
        private MappingStatus mappingStatus = null;

        private bool paused = false;
        private bool renderready = false;

        /// <summary>
        /// Camera image returned by the AR service each frame, disposed and cleared on pause under
        /// the view lock.
        /// </summary>
        private Texture camtexture = null;
        /// <summary>
        /// Consumed by the next OnDisplay after drawing, so the captured backbuffer holds the frame
        /// just rendered.
        /// </summary>
        private bool takeScreenshot = false;

        static public void IsSupported(Action<bool, String> callback)
        {
            if (AR != null)
            {
                AR.IsSupported(callback);
            }
            else
            {
                // With no service registered, this reports unsupported with a null message.
                callback(false, null);
            }
        }

        public static UIRotation GetUIRotation()
        {
            return AR.GetUIRotation();
        }

        /// <summary>
        /// ready is called when the session is ready
        /// failed is called if session is unavailable, with an ARStatus describing the problem
        /// </summary>
        public void IsARAvailable(Action ready, Action<ARStatus> failed)
        {
            // The result is cached after the first success, so later calls invoke ready at once
            // without asking the service.
            if (isAvailable) ready?.Invoke();
            else
            {
                AR.IsARAvailable(
                    delegate
                    {
                        isAvailable = true;
                        ready?.Invoke();
                    },
                    delegate (ARStatus status)
                    {
                        isAvailable = false;
                        failed(status);
                    });
            }
        }

        public MR.Gestures.ContentView Init(ViewController originalcam, List<ViewRoom> allrooms, ViewUVTransformation rooms2Site, Action<ARStatus> message, Action<ISceneRenderer, Camera> loadscene, Action<PickInfo> onpick, Action<byte[]> screenshotTaken, Action startmanualalignment)
        {
            sendMessage = message;
            onPick = onpick;
            onScreenshotTaken = screenshotTaken;
            manualAlignmentStarted = startmanualalignment;
            // Initializing is reported first, then NotAvailable when IsARAvailable has not
            // succeeded.
            sendMessage(ARStatus.Initializing);
            if (!isAvailable)
            {
                sendMessage(ARStatus.NotAvailable);
                return null;
            }
            // The AR camera starts at the eye position and heading of the view it replaces.
            controller = new Controller()
            {
                MapTranslation = originalcam.EyePos,
                MapYRotation = originalcam.Heading,
                RenderOffset = originalcam.RenderOffset,
            };
            renderready = false;

            renderer = DependencyService.Get<IRenderer>(DependencyFetchTarget.NewInstance);

            rendering = new Rendering(renderer, controller);
            mapping = new MappingUpdater(controller, rendering);
            // Registers OnDisplay as the per-frame callback; the returned view receives gestures
            // and serves as the lock object.
            rendererView = renderer.Init(OnDisplay, false);

            mapping.StatusChanged += Mapping_StatusChanged;

            // When the service cannot start, Init returns null before room data is loaded,
            // alignment starts or tap and gesture handlers are attached.
            if (!AR.Init(controller, renderer, mapping, GetStatus, message))
                return null; // unable to start AR

            // get rooms info
            mapping.InitBimData(allrooms, rooms2Site, delegate
            {
                // Runs once room data is loaded; debug meshes are refreshed before the checks
                // below so they appear even when a check stops early.
                rendering.DebugMeshes = mapping.GetDebugMeshes();
                // The checks run in order, no rooms, invalid room, not inside a room, and each
                // reports its status and returns before room planes are built.
                if (allrooms.Count < 1)
                {
                    sendMessage(ARStatus.NoRoomsInModel);
                    paused = false;
                    return;
                }

                if (mapping.RoomInvalid)
                {
                    sendMessage(ARStatus.InvalidRoom);
                    paused = false;
                    return;
                }

                if (mapping.roomlines.Count == 0)
                {
                    sendMessage(ARStatus.NotInsideRoom);
                    paused = false;
                    return;
                }

                rendering.MakeRoomPlanes(mapping.roomlines, mapping.RoomMaxElevation);
            });

            // Alignment starts right away without waiting for the room data callback.
            mapping.StartAligning();

            rendererView.Tapped += RendererView_Tapped;
            touchHandler = new ARMultiTouchHandler(OnMultiTouchGesture, rendererView);

            // Engine setup runs in the renderer's context, so rendering.engine exists before
            // loadscene receives it.
            renderer.RunInContext(delegate
            {
                rendering.InitEngine();
                loadscene(rendering.engine, controller);

                // force because for some reason it sometimes goes the wrong way...
                controller.RenderOffset = originalcam.RenderOffset;
            });

            renderer.RequestRefresh();
            // A fresh status replaces any left from an earlier session; isReady must be set before
            // OnResume, or OnResume would not connect or request a refresh.
            mappingStatus = new MappingStatus();
            isReady = true;
            OnResume();
            return rendererView;
        }

        private void RendererView_DoubleTapped(object sender, TapEventArgs e)
        {
            bool debug = !mapping.Debug;
            SetDebug(debug, null);
        }

        private void RendererView_Tapped(object sender, TapEventArgs e)
        {
            // Picking works only after alignment is done: the ray direction comes from the current
            // camera on the calling thread, then the pick and the onPick callback run in the
            // renderer context.
            if (mappingStatus?.Done == true && rendering != null)
            {
                Calbedex.Shared.Geometry2D.Double2 tap = new Calbedex.Shared.Geometry2D.Double2(e.Center.X, e.Center.Y);
                Calbedex.Shared.Geometry2D.Double2 screensize = new Calbedex.Shared.Geometry2D.Double2(rendererView.Width, rendererView.Height);
                Calbedex.Shared.Geometry3D.Double3 tapDir = controller.GetPixelDirection(tap, screensize);
                renderer.RunInContext(delegate
                {
                    Calbedex.Shared.Geometry3D.Float3 hitpos, hitnormal;
                    int hitID = rendering.Pick(controller.EyePos.ToFloat3(), tapDir.ToFloat3(), out hitpos, out hitnormal);
                    onPick?.Invoke(
                        new PickInfo
                        {
                            ID = hitID,
                            Normal = hitnormal.ToDouble3(),
                            Position = hitpos.ToDouble3(),
                            ClickPosition = tap
                        });
                });
            }
        }

        private void LeftRoom()
        {
            // Leaving the room ends the session only after alignment is done; during alignment it
            // is ignored.
            if (mappingStatus.Done)
            {
                // Reached from OnDisplay inside the view lock; OnPause locks the same object
                // again, which C# allows on the same thread.
                Stop();
                sendMessage(ARStatus.LeftRoom);
                paused = false;
            }
        }

        void Mapping_StatusChanged(object sender, MappingStatus e)
        {
            mappingStatus = e;
            sendMessage(ARStatus.StatusChanged);
        }

        public void Stop()
        {
            // Pauses first, then clears readiness so OnResume no longer reconnects; paused is
            // cleared last so a later resume does not run Restart.
            OnPause();
            isReady = false;
            mapping?.RestartAlignment();
            AR.Stop();
            paused = false;
        }

        public void Restart()
        {
            sendMessage?.Invoke(ARStatus.Restarting);
            AR.Restart();
            mapping?.RestartAlignment();
            sendMessage?.Invoke(ARStatus.StatusChanged);
        }

        public void OnResume()
        {
            AR.OnResume();
            if (isReady)
            {
                isConnected = true;
                if (paused)
                {
                    paused = false;
                    // When resuming from a pause, an unfinished alignment is restarted and a
                    // finished one is kept.
                    if (mappingStatus?.Done != true)
                        Restart();
                    sendMessage?.Invoke(ARStatus.StatusChanged);
                }
                // Starts the refresh loop again, which OnDisplay keeps going while connected.
                renderer.RequestRefresh();
            }
        }

        public void OnPause()
        {
            // Only acts when connected, so repeated pauses do nothing.
            if (isConnected)
            {
                lock (rendererView)
                {
                    isConnected = false;
                    if (camtexture != null)
                    {
                        camtexture.Dispose();
                        camtexture = null;
                    }
                    paused = true;
                    renderready = false;
                }
                AR.OnPause();
            }
        }

        /// <summary>
        /// Called by renderer on display refresh
        /// </summary>
        protected void OnDisplay(Rectangle rect)
        {
            lock (rendererView)
            {
                if (isConnected)
                {
                    // A new camera texture each frame; the eye's XZ position is also checked
                    // against the room to detect leaving it.
                    camtexture = AR.OnDisplay(rect);
                    rendering.DebugMeshes = mapping.GetDebugMeshes();
                    if (mapping.HasLeftRoom(controller.EyePos.XZ))
                    {
                        LeftRoom();
                    }
                }

                if (rendering != null && !paused)
                {
                    if (rendering.OnDisplay(rect, camtexture))
                    {
                        // Flips once, on the first frame rendering.OnDisplay reports success;
                        // OnPause resets it, so a resumed session reports StatusChanged again.
                        if (!renderready)
                        {
                            renderready = true;
                            sendMessage(ARStatus.StatusChanged);
                        }
                    }

                    // Gestures advance with the frame loop; when Tick reports the gesture over,
                    // panning ends and the pan anchor resets.
                    if (handlingGesture)
                        if (!touchHandler.Tick())
                        {
                            mapping?.EndPanning();
                            handlingGesture = false;
                            lastPanPos = Double2.Zero;
                        }
                }

                if (takeScreenshot)
                {
                    takeScreenshot = false;
                    byte[] image = renderer.BackbufferToJpeg();
                    onScreenshotTaken?.Invoke(image);
                }
                // Asking for the next refresh only while connected keeps the loop alive until
                // OnPause.
                if (isConnected)
                    renderer.RequestRefresh();
            }
        }

        private void OnMultiTouchGesture(Double2 center, int fingers, Double2 offset, double rotation)
        {
            // Manual alignment is reported on every gesture callback, before the lock is taken.
            manualAlignmentStarted();
            lock (rendererView)
            {
                handlingGesture = true;

                Double2 screensize = new Double2(rendererView.Width, rendererView.Height);

                if (offset.Length() > 0)
                {
                    // The first movement anchors at the gesture center, then offsets accumulate:
                    // center (100,200) with offset (5,0) gives (105,200), and a next offset (3,0)
                    // gives (108,200).
                    if (lastPanPos.Length() < .02)
                    {
                        lastPanPos = center;
                    }
                    Double2 newpos = lastPanPos + offset;
                    Double3 panDir = controller.GetPixelDirection(newpos, screensize);
                    lastPanPos = newpos;
                    mapping?.Panning(panDir, offset, center, screensize);
                }

                // Rotations under 0.001 are ignored; the angle is negated and converted from
                // degrees to radians, so 90 becomes -π/2, and applied about the ray through the
                // gesture center.
                if (System.Math.Abs(rotation) > 0.001)
                {
                    Double3 rotDir = controller.GetPixelDirection(center, screensize);
                    mapping?.Rotating(-rotation * System.Math.PI / 180.0d, rotDir);
                }

            }
        }

        public void CompleteAlignment()
        {
            mapping?.MappingComplete();
        }

        /// <summary>
        /// Handed to AR.Init as a status callback; returns null before Init.
        /// </summary>
        public MappingStatus GetStatus()
        {
            return mappingStatus;
        }

        public void PerformHapticFeedback()
        {
            AR.PerformHapticFeedback();
        }

        /// <summary>
        /// The image is delivered from OnDisplay on the next refresh, not from this call.
        /// </summary>
        public void TakeScreenshot()
        {
            takeScreenshot = true;
            renderer.RequestRefresh();
        }

        public void SetDebug(bool debug, Action<String, bool> setDebugText)
        {
        }

        public void AdjustFloorHeight(int floorDelta)
        {
        }
    }

    /// <summary>
    /// Plane data: center, normal, two-dimensional extents and a boundary given as triangle
    /// vertices.
    /// </summary>
    public class ARPlane
    {
        public Double3 Center { get; set; }
        public Double3 Normal { get; set; }
        public Double2 Extents { get; set; }
        public List<Float3> BoundaryTriangles { get; set; }
    }
}
