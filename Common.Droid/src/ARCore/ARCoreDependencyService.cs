/*
 * Connects ARCore to the app's AR service interface: it checks availability and installation,
 * creates and configures a session, and on each displayed frame feeds the camera texture, device
 * pose, point clouds and floor planes to the app. The expected order is IsARAvailable (camera
 * permission, then RequestInstall), then Init to build the session, then OnResume and repeated
 * OnDisplay calls. OnDisplay writes the pose into the shared Controller and passes point and floor
 * data to the MappingUpdater. The GL camera texture is created lazily and dropped in OnPause, and
 * the chosen floor plane is kept across frames until Restart or loss of tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.AR;
using Common.BimEngine;
using Common.Droid.GLRenderer;
using Calbedex.Shared.Geometry3D;
using Google.AR.Core;
using Google.AR.Core.Exceptions;
using Java.Lang;
using Java.Nio;
using OpenTK.Graphics.ES20;
using Xamarin.Forms;
using Geometry2D = Calbedex.Shared.Geometry2D;
using Geometry3D = Calbedex.Shared.Geometry3D;

namespace Common.Droid.ARCore
{
    internal class ARCoreDependencyService : IAugmentedRealityService
    {
        #region Fields

        /// <summary>
        /// Set true only once Init has configured the session, and cleared by Stop; OnResume
        /// resumes the session only while it is true.
        /// </summary>
        bool isReady;
        /// <summary>
        /// GL texture name handed to the session as its camera target; INVALID_TEXTURE_ID means
        /// OnDisplay must create and bind a new one first.
        /// </summary>
        int connectedTextureId;
        const int INVALID_TEXTURE_ID = 0;
        Common.DependencyServices.IRenderer renderer;
        Controller controller;
        MappingUpdater mapping;
        /// <summary>
        /// May return null; OnDisplay treats a null status as neither aligning nor done.
        /// </summary>
        Func<MappingStatus> getStatus;
        Session session;
        /// <summary>
        /// Set after an install prompt was started; RequestInstall then stops asking the user
        /// again, and OnResume reruns the availability check while no session exists.
        /// </summary>
        bool installRequested;
        Action readyAction;
        Action<global::Common.AR.ARStatus> failAction;
        GLTexture camtexture;
        /// <summary>
        /// Reused copy target for point cloud data, grown on demand so most frames do not allocate.
        /// </summary>
        float[] pointbuffer = new float[16];
        /// <summary>
        /// Kept only to compare against the next acquired cloud so the same cloud is not forwarded
        /// twice.
        /// </summary>
        PointCloud lastPointCloud;
        /// <summary>
        /// Heights of every floor candidate relative to the camera, lowest candidate first.
        /// </summary>
        List<float> planeHeightsToCamera;
        /// <summary>
        /// ARCore plane currently treated as the floor; arFloor is the app-side copy that is
        /// rebuilt from it.
        /// </summary>
        Plane currentFloor;
        List<ARPlane> walls = new List<ARPlane>();
        ARPlane arFloor;
        #endregion

        #region Implementation of IAugmentedRealityService

        /// <summary>
        /// Passes !installRequested as the user-requested flag, so only the first call may show the
        /// install prompt. Installed goes straight to readyAction; InstallRequested only records
        /// the prompt, and readiness is checked again from OnResume.
        /// </summary>
        void RequestInstall()
        {
            Controls.ExtentedFormsAppCompatActivity activity = (Controls.ExtentedFormsAppCompatActivity)Forms.Context;
            try
            {
                ArCoreApk.InstallStatus status = ArCoreApk.Instance.RequestInstall(activity, !installRequested);
                if (status == ArCoreApk.InstallStatus.Installed)
                {
                    readyAction?.Invoke();
                }
                else if (status == ArCoreApk.InstallStatus.InstallRequested)
                {
                    installRequested = true;
                }
            }
            catch (UnavailableUserDeclinedInstallationException)
            {
                failAction(Common.AR.ARStatus.Cancelled);
            }
        }
        /// <summary>
        /// A transient result means ARCore is still checking, so the check is reposted every 200 ms
        /// until a final answer arrives. Unknown results that are not transient invoke no callback.
        /// </summary>
        public void IsSupported(Action<bool, string> callback)
        {
            ArCoreApk.Availability status = ArCoreApk.Instance.CheckAvailability(Android.App.Application.Context);
            if (status.IsTransient)
            {
                new Android.OS.Handler().PostDelayed(() => { IsSupported(callback); }, 200);
            }

            if (status.IsSupported)
            {
                callback(true, null);
            }
            else if (status.IsUnsupported)
            {
                callback(false, null);
            }
        }

        /// <summary>
        /// Maps the display rotation to UIRotation; the natural orientation (Rotation0) counts as
        /// Landscape0, which is also the value returned when no case matches.
        /// </summary>
        public UIRotation GetUIRotation()
        {
            UIRotation rotation = UIRotation.Landscape0;
            Controls.ExtentedFormsAppCompatActivity activity = (Controls.ExtentedFormsAppCompatActivity)Forms.Context;
            switch (activity.WindowManager.DefaultDisplay.Rotation)
            {
                case Android.Views.SurfaceOrientation.Rotation0: rotation = UIRotation.Landscape0; break;
                case Android.Views.SurfaceOrientation.Rotation90: rotation = UIRotation.Portrait90; break;
                case Android.Views.SurfaceOrientation.Rotation180: rotation = UIRotation.Landscape180; break;
                case Android.Views.SurfaceOrientation.Rotation270: rotation = UIRotation.Portrait270; break;
            }
            return rotation;
        }

        /// <summary>
        /// Stores both callbacks because RequestInstall and OnResume use them later, possibly after
        /// the install flow has left and reentered the activity.
        /// </summary>
        public async void IsARAvailable(Action ready, Action<global::Common.AR.ARStatus> failed)
        {
            readyAction = ready;
            failAction = failed;
            bool success = await global::Common.DependencyServices.PermissionUtil.RequestPermission(global::Common.DependencyServices.Permission.Camera);
            if (!success)
            {
                failed(Common.AR.ARStatus.NoPermission);
                return;
            }
            RequestInstall();
        }

        public bool Init(Controller controller, global::Common.DependencyServices.IRenderer renderer, MappingUpdater mapping, Func<MappingStatus> status, Action<ARStatus> message)
        {
            this.controller = controller;
            this.renderer = renderer;
            this.mapping = mapping;
            this.getStatus = status;

            // Checks the permission again so that Init fails cleanly if the camera was never
            // granted.
            if (Android.Support.V4.Content.ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
            {
                message(global::Common.AR.ARStatus.NoPermission);
                return false;
            }

            // Every session creation failure ends up as NotSupported; messageToDisplay only marks
            // that one of the catches ran.
            Java.Lang.Exception exception = null;
            string messageToDisplay = null;
            try
            {
                session = new Session(Android.App.Application.Context);
                if (session == null)
                {
                    message(global::Common.AR.ARStatus.NotSupported);
                    return false;
                }

            }
            catch (UnavailableArcoreNotInstalledException e)
            {
                messageToDisplay = "Please install ARCore";
                exception = e;
            }
            catch (UnavailableApkTooOldException e)
            {
                messageToDisplay = "Please update ARCore";
                exception = e;
            }
            catch (UnavailableSdkTooOldException e)
            {
                messageToDisplay = "Please update this app";
                exception = e;
            }
            catch (Java.Lang.Exception e)
            {
                messageToDisplay = "This device does not support AR";
                exception = e;
            }

            if (messageToDisplay != null)
            {
                message(global::Common.AR.ARStatus.NotSupported);
                return false;
            }

            // Blocking mode makes session.Update wait for a new camera frame. Planes of both
            // orientations are found so floors and walls can be tracked, and light estimation and
            // cloud anchors are switched off.
            var config = new Config(session);
            config.SetUpdateMode(Config.UpdateMode.Blocking);
            config.SetPlaneFindingMode(Config.PlaneFindingMode.HorizontalAndVertical);
            config.SetLightEstimationMode(Config.LightEstimationMode.Disabled);
            config.SetCloudAnchorMode(Config.CloudAnchorMode.Disabled);
            session.Configure(config);

            isReady = true;
            return true;
        }

        /// <summary>
        /// Clearing isReady first keeps a later OnResume from resuming a closed session.
        /// </summary>
        public void Stop()
        {
            isReady = false;
            session?.Close();
            session?.Dispose();
            session = null;
        }
        /// <summary>
        /// Dropping currentFloor makes the next floor update pick the lowest candidate again and
        /// start a fresh arFloor.
        /// </summary>
        public void Restart()
        {
            if (currentFloor != null)
            {
                currentFloor.Dispose();
                currentFloor = null;
            }
        }
        /// <summary>
        /// With no session there is nothing to resume; if an install was started, the availability
        /// check is repeated to learn whether it finished.
        /// </summary>
        public void OnResume()
        {
            if (session == null)
            {
                if (installRequested)
                {
                    IsARAvailable(readyAction, failAction);

                }
                return;
            }
            if (isReady)
            {
                session.Resume();
            }
        }

        /// <summary>
        /// Forgetting the texture id makes the next OnDisplay generate a new GL texture and bind it
        /// to the session again.
        /// </summary>
        public void OnPause()
        {
            if (connectedTextureId != INVALID_TEXTURE_ID)
            {
                connectedTextureId = INVALID_TEXTURE_ID;
                if (camtexture != null)
                {
                    camtexture.Dispose();
                    camtexture = null;
                }
            }
            if (session != null)
            {
                session.Pause();
            }
        }


        /// <summary>
        /// Returns the camera texture for the frame, or null when there is no session or the first
        /// texture setup fails. The first call also derives the camera's field of view for the
        /// Controller.
        /// </summary>
        public global::Common.DependencyServices.Texture OnDisplay(Rectangle rect)
        {
            if (session == null)
            {
                return null;
            }
            if (connectedTextureId == INVALID_TEXTURE_ID)
            {
                int renderId = ((GLRenderer.Renderer)renderer).ID;

                connectedTextureId = GL.GenTexture();
                camtexture = new GLRenderer.GLTexture(connectedTextureId, 1920, 1080, "ar camera", renderId, TextureTarget.TextureExternalOes);

                session.SetCameraTextureName(connectedTextureId);

                try
                {
                    Google.AR.Core.Frame fr = session.Update();

                    Google.AR.Core.Camera cm = fr.Camera;
                    float[] projmtx = new float[16];
                    cm.GetProjectionMatrix(projmtx, 0, 0.1f, 200.0f);

                    // 2·atan(1/m) turns a projection scale into a full angle in radians; for
                    // example m = 1 gives 2·atan(1) = π/2.
                    controller.BaseVFOV = 2 * System.Math.Atan(1 / projmtx[0]);
                    controller.BaseHFOV = 2 * System.Math.Atan(1 / projmtx[5]);
                    // For example projmtx[0] = 1.0 and projmtx[5] = 1.5 give CamAspect 1.5.
                    controller.CamAspect = projmtx[5] / projmtx[0];

                    Geometry3D.Double4x4 proj = ((global::Common.BimEngine.Camera)controller).GetProjectionMatrix(controller.CamAspect);

                    Geometry3D.Double4x4 inc = new Geometry3D.Double4x4(
                                    1, 0, projmtx[8] * 0, 0,
                                    0, 1, projmtx[9] * 0, 0,
                                    projmtx[8], projmtx[9], 1, 0,
                                    0, 0, 0, 1);
                }
                catch
                {
                    // Undoes the texture setup so the next call retries it from the start.
                    connectedTextureId = INVALID_TEXTURE_ID;
                    camtexture.Dispose();
                    camtexture = null;
                    return null;
                }
            }


            try
            {
                Google.AR.Core.Frame frame = session.Update();
                Google.AR.Core.Camera camera = frame.Camera;
                Google.AR.Core.Pose t = camera.Pose;

                // The Controller pose is updated only while tracking, so it keeps its last good
                // value when tracking is lost.
                if (camera.TrackingState == TrackingState.Tracking)
                {
                    ReceivePose(t, controller);
                }

                // Mapping data flows while alignment runs, or while mapping is not done and
                // tracking is not paused.
                if ((getStatus()?.Aligning ?? false) || ((getStatus()?.Done != true) && camera.TrackingState != TrackingState.Paused))
                {

                    {//PointCloud
                        // The clone freezes this frame's pose so the point data stays paired with
                        // it.
                        Controller clone = controller.Clone();
                        PointCloud pointCloud = frame.AcquirePointCloud();
                        if (lastPointCloud == null || !lastPointCloud.Equals(pointCloud))
                        {
                            lastPointCloud = pointCloud;
                            // ARCore packs x, y, z and confidence per point, so Limit()/4 is the
                            // point count and more than 3 floats means at least one point.
                            int pbLength = pointCloud.Points.Limit();
                            if (pbLength > 3)
                            {
                                mapping.ReceivePointCloudData(clone, pbLength / 4, () =>
                                {
                                    // Grows with 500 floats of headroom; for example 1200 floats
                                    // with a 16-float buffer gives 1700.
                                    if (pointbuffer.Length < pbLength)
                                    {
                                        pointbuffer = new float[pbLength + 500];
                                    }
                                    // Rewind resets the buffer position so Get copies from the
                                    // start.
                                    pointCloud.Points.Rewind();
                                    pointCloud.Points.Get(pointbuffer, 0, pbLength);
                                    return pointbuffer;
                                }, pointCloud.Timestamp / (long)1e9);
                            }
                        }
                        // Every acquired cloud is released, including one that matched
                        // lastPointCloud.
                        pointCloud.Release();
                    }

                    {//PlaneData
                        if (session != null)
                        {
                            List<Plane> planes = new List<Plane>();
                            foreach (Plane p in session.GetAllTrackables(Class.FromType(typeof(Plane))))
                            {
                                planes.Add(p);
                            }
                            int horizontal = planes.Where(p => p.GetType() == Plane.Type.HorizontalUpwardFacing).Count();
                            int vertical = planes.Where(p => p.GetType() == Plane.Type.Vertical).Count();
                            

                            if (UpdateFloorParameters(planes.Where(p => p.GetType() == Plane.Type.HorizontalUpwardFacing), t))
                            {
                                // Floor data is sent only when a valid floor was found and updated
                                // this frame.
                                mapping.ReceiveFloorData(arFloor, planeHeightsToCamera);
                            }
                        }

                    }
                }
            }
            catch
            {
            }
            // Any exception thrown while handling the frame is swallowed, and the texture is still
            // returned.
            return camtexture;
        }

        #region Plane handling

        /// <summary>
        /// Returns true after picking and refreshing the floor, or false after clearing the floor
        /// outline when no usable candidate exists.
        /// </summary>
        bool UpdateFloorParameters(IEnumerable<Plane> planes, Pose poseAtTime)
        {
            if (planes == null || planes.Count() <= 0 || !planes.Any(p => p.TrackingState == TrackingState.Tracking) || !planes.Any(p => p.GetType() == Plane.Type.HorizontalUpwardFacing))
            {
                return false;
            }
            List<Plane> candidates = new List<Plane>();
            foreach (Plane plane in planes)
            {
                if (plane.TrackingState != TrackingState.Tracking || plane.SubsumedBy != null || plane.GetType() != Plane.Type.HorizontalUpwardFacing)
                {
                    continue;
                }

                Pose c = plane.CenterPose;
                float[] normalVector = c.GetYAxis();
                // Signed distance from the camera to the plane along the plane's normal, which is
                // the Y axis of its center pose; a negative value means the camera is below the
                // plane.
                float distance = (poseAtTime.Tx() - c.Tx()) * normalVector[0] + (poseAtTime.Ty() - c.Ty()) * normalVector[1] + (poseAtTime.Tz() - c.Tz()) * normalVector[2];
                if (distance < 0)
                {
                    continue;
                }
                if (System.Math.Abs(plane.CenterPose.Ty()) > 2.5)
                {
                    continue;
                }
                // Rejects small planes; for example extents of 1.0 and 0.4 give 0.4 and are
                // skipped.
                if (plane.ExtentX * plane.ExtentZ < 0.5)
                {
                    continue;
                }

                candidates.Add(plane);
            }
            // Sorting by height puts the lowest candidate first, and that one becomes the floor.
            candidates.Sort((x, y) => x.CenterPose.Ty().CompareTo(y.CenterPose.Ty()));
            // For example a plane at y = −1.4 with the camera at y = 0.1 gives −1.5.
            planeHeightsToCamera = candidates.Select(f => f.CenterPose.Ty() - poseAtTime.Ty()).ToList();
            Plane currentFloorHorizontal = candidates.FirstOrDefault();
            if (currentFloorHorizontal == null || currentFloorHorizontal.TrackingState != TrackingState.Tracking)
            {
                if (arFloor != null)
                {
                    lock (arFloor.BoundaryTriangles)
                    {
                        arFloor.BoundaryTriangles.Clear();
                    }
                }
                return false;
            }
            
            // A floor that has lost tracking is released so a tracked candidate can take over.
            if (currentFloor != null && currentFloor.TrackingState != TrackingState.Tracking)
            {
                currentFloor.Dispose();
                currentFloor = null;
            }
            // The floor switches only when none is set or a different candidate lies lower, so a
            // higher surface such as a table top does not replace it.
            if (currentFloor == null || !currentFloor.Equals(currentFloorHorizontal) && currentFloor.CenterPose.Ty() > currentFloorHorizontal.CenterPose.Ty())
            {
                if (currentFloor != null && currentFloor.SubsumedBy != null && currentFloor.SubsumedBy != null)
                {
                    currentFloor.SubsumedBy.Equals(currentFloorHorizontal);
                }
                currentFloor = currentFloorHorizontal;
                // A new ARPlane object is created whenever the chosen floor changes.
                arFloor = new ARPlane();
            }
            UpdatePlaneParameters(currentFloor, arFloor);
            return true;
        }

        /// <summary>
        /// Rebuilds the walls list from every tracked, unsubsumed vertical plane, or returns false
        /// without touching it when there are none.
        /// </summary>
        bool UpdateWallParameters(IEnumerable<Plane> planes, Pose poseAtTime)
        {
            if (planes == null || planes.Count() <= 0 || !planes.Any(p => p.TrackingState == TrackingState.Tracking) || !planes.Any(p => p.GetType() == Plane.Type.Vertical))
            {
                return false;
            }
            List<Plane> persistPlanes = new List<Plane>();
            foreach (Plane plane in planes)
            {
                if (plane.TrackingState != TrackingState.Tracking || plane.SubsumedBy != null || plane.GetType() != Plane.Type.Vertical)
                {
                    continue;
                }

                persistPlanes.Add(plane);
            }

            if (persistPlanes.Count < 1)
            {
                return false;
            }

            walls.Clear();
            foreach (Plane p in persistPlanes)
            {
                ARPlane ar = new ARPlane();
                UpdatePlaneParameters(p, ar);
                walls.Add(ar);

            }

            return true;
        }

        /// <summary>
        /// Moves a plane's center, extents and outline into world space through Phone2World. The
        /// outline is stored as a triangle fan around the center, and the normal is derived from
        /// it.
        /// </summary>
        void UpdatePlaneParameters(Plane plane, ARPlane arPlane)
        {
            Pose pm = plane.CenterPose;
            arPlane.Center = controller.Phone2World().TransformCoordinate(new Geometry3D.Double3(pm.Tx(), pm.Ty(), pm.Tz()));
            arPlane.Extents = new Geometry2D.Double2(plane.ExtentX, plane.ExtentZ);

            Geometry3D.Float4x4 mat = new Geometry3D.Float4x4(controller.Phone2World());
            FloatBuffer boundary = plane.Polygon;

            if (boundary != null)
            {
                // The lock serializes updates made to the same ARPlane.
                lock (arPlane)
                {
                    boundary.Rewind();
                    List<Geometry3D.Float3> points = new List<Float3>();
                    Geometry3D.Float3 mid = arPlane.Center.ToFloat3();
                    Geometry3D.Float3 first = Geometry3D.Float3.Zero;
                    while (boundary.HasRemaining)
                    {
                        // Polygon holds x, z pairs in the plane's local frame; y = 0 puts each
                        // point on the plane before TransformPoint moves it to ARCore world space.
                        float x = boundary.Get();
                        float z = boundary.Get();
                        float[] worldCoordinateInAr = plane.CenterPose.TransformPoint(new float[] { x, 0, z });
                        Geometry3D.Float3 worldCoord = mat.TransformCoordinate(
                            new Geometry3D.Float3(worldCoordinateInAr[0], worldCoordinateInAr[1], worldCoordinateInAr[2]));
                        first = worldCoord;
                        // Each vertex closes the previous triangle and starts the next, giving
                        // triples of (vertex, center, next vertex).
                        if (points.Count > 0)
                        {
                            points.Add(worldCoord);
                        }
                        points.Add(worldCoord);
                        points.Add(mid);
                    }
                    // The closing appends end with the first vertex, so the fan wraps around; with
                    // 3 vertices the list has 12 points.
                    points.Add(first);
                    points.Add(first);
                    points.Add(mid);
                    points.Add(points.First());
                    arPlane.BoundaryTriangles = points;
                    Geometry3D.Double3 second = points.First().ToDouble3();
                    // For 8 vertices the list holds 27 points, so (26/3)/4 = 2 and index 6 is the
                    // third outline vertex, which is crossed with the first.
                    int quarterWay = (points.Count - 1) / 3 / 4;
                    Geometry3D.Double3 forthPoint = points[quarterWay * 3].ToDouble3();
                    Geometry3D.Double3 center = arPlane.Center;
                    Geometry3D.Double3 c1 = center - second;
                    Geometry3D.Double3 c2 = center - forthPoint;
                    arPlane.Normal = Geometry3D.Double3.Cross(c1, c2).Normalize();
                }
            }
        }

        #endregion

        /// <summary>
        /// Copies ARCore's translation and quaternion (x, y, z, w) into the Controller's API
        /// fields; a null pose or target leaves the Controller unchanged.
        /// </summary>
        static void ReceivePose(Pose pose, Controller target)
        {
            if (pose == null || target == null)
            {
                return;
            }
            target.APITranslation = new Geometry3D.Double3(pose.Tx(), pose.Ty(), pose.Tz());
            target.APIQuaternion = new Geometry3D.Double4(pose.Qx(), pose.Qy(), pose.Qz(), pose.Qw());
        }
        public void PerformHapticFeedback()
        {
            Android.App.Activity activ = Forms.Context as Android.App.Activity;
            Android.Views.View view = activ.Window.DecorView.RootView;
            // IgnoreViewSetting makes the feedback fire even when the view has haptic feedback
            // turned off.
            view.PerformHapticFeedback(Android.Views.FeedbackConstants.VirtualKey, Android.Views.FeedbackFlags.IgnoreViewSetting);
        }

        #endregion
    }
}
