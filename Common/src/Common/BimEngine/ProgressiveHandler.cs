/*
 * Draws the scene in slices spread over successive OnDisplay calls. Each call checks whether the
 * view matrix or screen size changed; if so it restarts drawing from the first object, otherwise
 * it continues from the index the engine returned last time. The number of polygons per slice is
 * tuned by timing each draw. Node order is sorted by distance from the camera on a background task
 * and installed at the next new frame. Once everything visible is drawn, the spare time goes to
 * preparing the GBuffer, and refreshes keep being requested while any work remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Geometry2D;
using Common.DependencyServices;
using Xamarin.Forms;

namespace Common.BimEngine
{
    public class ProgressiveHandler
    {
        IRenderer renderer;
        Camera camera;
        ISceneRenderer engine;
        public CPUGBuffer GBuffer;

        public ProgressiveHandler(IRenderer renderer, Camera camera, ISceneRenderer engine)
        {
            this.renderer = renderer;
            this.camera = camera;
            this.engine = engine;
            Reset();
        }

        private bool nf_force = true;
        double nf_w, nf_h;
        Double4x4 nf_m;
        DateTime nf_t;
        /// <summary>
        /// Compares the current view-projection matrix and resolution with those stored by the
        /// previous call and then overwrites them, so each change is reported once and the force
        /// flag is consumed.
        /// </summary>
        protected bool IsNewFrame()
        {
            // use matrix, not camera inputs, to prevent lag when changing models (after tree expanded)
            var matrix = camera.GetViewMatrix() * camera.GetProjectionMatrix(camera.ScreenResolution.X / camera.ScreenResolution.Y);
            bool newFrame = nf_force || camera.ScreenResolution.X != nf_w || camera.ScreenResolution.Y != nf_h || matrix != nf_m;
            nf_t = DateTime.Now;
            nf_w = camera.ScreenResolution.X;
            nf_h = camera.ScreenResolution.Y;
            nf_m = matrix;
            nf_force = false;
            return newFrame;
        }

        /// <summary>
        /// nodesForSorting is non-null while a background sort runs; nodesSorted holds a finished
        /// result until OnDisplay installs it.
        /// </summary>
        protected List<SlimNode> nodesForSorting;
        protected List<SlimNode> nodesSorted;
        /// <summary>
        /// Set by Reset so that a sort started before the reset is dropped instead of installed.
        /// </summary>
        protected bool sortingDiscardResult;

        protected DateTime lastSortingTask = DateTime.MinValue;
        protected Float3 sortingEyePos = Float3.Zero;

        protected void UpdateSorting()
        {
            var eyePos = camera.EyePos.ToFloat3();
            // A new sort starts only if none is running, at least 1 second has passed since the
            // last one, and the eye has moved at least 3 units. Because sortingEyePos starts at
            // zero, an eye within 3 units of the origin delays the first sort.
            if (nodesForSorting != null || (DateTime.Now - lastSortingTask).TotalSeconds < 1 || sortingEyePos.Dist(eyePos) < 3)
            {
                // One is already being calculated
                return; 
            }

            sortingDiscardResult = false;
            lastSortingTask = DateTime.Now;
            nodesForSorting = engine.Nodes;
            sortingEyePos = eyePos;
            Task.Run(() => {
                try
                {
                    foreach (var n in nodesForSorting)
                    {
                        n.UpdateMinCameraDist(sortingEyePos);
                    }

                    // Sort the nodes by their distance from the camera.
                    nodesForSorting.Sort((x, y) => x.MinCameraDist.CompareTo(y.MinCameraDist));

                    // The result is published before the busy marker is cleared, so OnDisplay can
                    // pick it up at the next new frame.
                    nodesSorted = nodesForSorting;
                    nodesForSorting = null;
                }
                catch (Exception)
                {
                    // Clearing the marker lets a later UpdateSorting call start a new attempt.
                    nodesForSorting = null; // Just don't do nodes sorting, but don't destroy everything
                }
            });
        }

        /// <summary>
        /// Makes the next OnDisplay start a new frame and take a timing measurement, starts a sort
        /// if allowed, and asks the renderer to draw.
        /// </summary>
        public void ForceNewFrame()
        {
            nf_force = true;
            requestRefreshTime = DateTime.Now;
            doMeasureRequest = true;
            UpdateSorting();
            renderer.RequestRefresh();
        }

        /// <summary>
        /// Restarts timing calibration at the 500000-polygon default and discards any sort already
        /// in flight.
        /// </summary>
        public void Reset()
        {
            measureCount = 0;
            sortingDiscardResult = true;
            sortingEyePos = Float3.Zero;

            maxpolys = 500000;
        }

        // polys per frame, adjusted by measuring the drawing time
        int maxpolys;

        DateTime requestRefreshTime = DateTime.Now;
        DateTime RenderTime = DateTime.Now;
        DateTime frameStartTime = DateTime.Now;
        DateTime displayEndTime = DateTime.Now;

        int firstObject = 0;

        private int measureCount = 0;
        bool doMeasureRender = false, doMeasureRequest = false;

        public event EventHandler FileNotFound;

        IQuery query;
        int frameid = 0;

        /// <summary>
        /// Integer division truncates, so 454545 polygons reports 454.
        /// </summary>
        public int GetCurrentMaxKPolys()
        {
            return maxpolys / 1000;
        }

        /// <summary>
        /// Renders the scene progressively over several frames.
        /// </summary>
        public void OnDisplay(Rectangle rect, Action backgroundColorFill = null)
        {
            if (doMeasureRender || doMeasureRequest)
            {
                // processor has not prepared other things in the meantime (e.g. it's not power save mode and won't wake up)
                // (this would skew the measurement)
                if ((DateTime.Now - displayEndTime).TotalSeconds < 0.3)
                {
                    // Spans from the start of the previous call's render to now.
                    var drawSeconds = (DateTime.Now - RenderTime).TotalSeconds;
                    // ratio of our drawing time vs 30 fps
                    var timeRatio = Math.Min(5, drawSeconds * 30);
                    // first measurement is skipped, and only the first 100 are used
                    if (measureCount++ < 100 && measureCount > 1)
                    {
                        // Shrinks the budget when drawing is slower than 1/30 s and grows it when
                        // faster: 0.05 s gives a ratio of 1.5, a divisor of 1.1 and 500000
                        // becoming 454545, while 0.02 s gives a divisor of 0.92. The ratio cap of
                        // 5 limits one step to dividing by 1.8, and the result is clamped to
                        // 10000..11000000.
                        maxpolys = Math.Min(11000000, Math.Max(10000, (int)(maxpolys / (1 + (timeRatio - 1) * 0.2))));
                    }
                    doMeasureRender = doMeasureRequest = false;
                }
            }
            camera.ScreenResolution = new Double2(rect.Width, rect.Height);

            // firstObject is 0 before drawing starts, positive while slices remain, and negative
            // once the engine reports everything drawn.
            bool newFrame = IsNewFrame() || firstObject == 0;
            if (newFrame)
            {
                firstObject = 0;
                frameid++;
                frameStartTime = DateTime.Now;
                if (nodesSorted != null)
                {
                    if (!sortingDiscardResult)
                    {
                        engine.Nodes = nodesSorted;
                    }
                    nodesSorted = null;
                }
                GBuffer?.Invalidate();
            }
            RenderTime = DateTime.Now;
            if (newFrame || (firstObject > 0 && (RenderTime - frameStartTime).TotalMilliseconds > 300))
            { // Render scene
                try
                {
                    // A continued slice gets twice the budget, and the engine returns where the
                    // next slice should start.
                    firstObject = engine.Render(firstObject, newFrame ? maxpolys : maxpolys * 2, backgroundColorFill);
                }
                catch (System.IO.IOException)
                {
                    FileNotFound?.Invoke(this, null);
                }
            }
            else
            {
                if (firstObject < 0)
                {
                    // Have finished with what is visible: generate further scene if device is free
                    if (GBuffer != null && !GBuffer.IsReady())
                    {
                        try {
                            GBuffer.Prepare(camera, engine);
                        }
                        catch (System.IO.IOException) {
                            FileNotFound?.Invoke(this, null);
                        }
                    }
                }
            }

            // Waits for the query started by the previous call before starting a new one, so only
            // one is outstanding at a time.
            query?.Wait();
            query = renderer.StartQuery();

            engine.RenderQuad();

            // Asks for another display while slices remain or the GBuffer is still being prepared;
            // a measurement is requested only after a new frame's first slice.
            if (firstObject >= 0 || (firstObject < 0 && GBuffer != null && !GBuffer.IsReady()))
            {
                if (newFrame) doMeasureRender = true;
                renderer.RequestRefresh(); // Still things to do
            }

            // Read by the next call to decide whether its timing measurement is valid.
            displayEndTime = DateTime.Now;
        }
    }
}
