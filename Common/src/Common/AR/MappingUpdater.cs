/*
 * Aligns a loaded building model with an AR session's scanned surroundings and draws the scan
 * progress as debug meshes. InitBimData finds the model room that contains the eye position and
 * stores its outline, its floor height and the floor and ceiling planes. It must finish and set
 * the loaded flag before point clouds are accepted or room exits are checked. While aligning,
 * floor, wall and point-cloud callbacks shift the shared controller's MapTranslation and
 * MapYRotation and feed the meshes built by GetDebugMeshes. Panning and Rotating let the user
 * adjust the map by hand once a floor is found, until MappingComplete ends aligning.
 */
using Common.BimEngine;
using Common.DependencyServices;
using Common.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using BIMProxy;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;

namespace Common.AR
{
    public class MappingUpdater
    {
        Controller controller;
        public event EventHandler<MappingStatus> StatusChanged;
        public bool IsAligning { get; private set; }
        bool processingPoints;
        bool loaded;
        /// <summary>
        /// Ring buffer with one point list per timestamp second; pointsListIndex marks the current
        /// slot, so the buffer keeps up to POINTSSECONDS seconds of points.
        /// </summary>
        List<Float3>[] pointsPerSecond = new List<Float3>[POINTSSECONDS];

        /// <summary>
        /// Flattened snapshot of every buffered point, replaced as a whole under
        /// renderingPointsLock so the renderer never sees a half-built array.
        /// </summary>
        Calbedex.Shared.Geometry3D.Float3[] renderingPoints;
        object renderingPointsLock = new object();
        /// <summary>
        /// Room outline as a flat list of edge endpoint pairs (items 2n and 2n+1 form one edge), in
        /// render space at the model room's floor height.
        /// </summary>
        public List<Float3> roomlines = new List<Float3>();
        public float RoomMaxElevation;
        public bool RoomInvalid;
        Rendering rendering;
        const int POINTSSECONDS = 5;
        public bool Debug { get; private set; }
        Double2 lastRoomCheckPos;
        bool checkingLeftRoom;
        double roomFloorHeight;
        bool floorFound;
        bool mappingCompleted;
        List<Float3> floorTriangles = new List<Float3>();
        ARPlane floor;
        List<ARPlane> walls = new List<ARPlane>();
        object wallLock = new object();
        private List<float> planeHeightsToCamera = new List<float>();
        /// <summary>
        /// Cached line vertices for the outline mesh; it is built on the first call that needs it
        /// and reused on later calls.
        /// </summary>
        Float3[] roomLinesArray = null;
        internal Texture gridTexture;
        private Action<string, bool> setDebugText;
        /// <summary>
        /// Manual floor correction in hundredths of a unit; it is added to the detected floor
        /// height in ReceiveFloorData.
        /// </summary>
        private int floorHeightOffset;
        private PlaneD floorPlaneD;
        private PlaneD ceilingPlaneD;

        public MappingUpdater(Controller controller, Rendering rendering)
        {
            this.rendering = rendering;
            this.controller = controller;
            rendering.RenderModelGeometry = false;
        }

        /// <summary>
        /// A null callback keeps the one already stored, so debug can be switched off without
        /// passing it again; switching off sends (null, false) to hide the text.
        /// </summary>
        public void SetDebug(bool debug, Action<string, bool> setDebugText)
        {
            Debug = debug;
            if (setDebugText != null)
                this.setDebugText = setDebugText;
            if (!debug)
                this.setDebugText?.Invoke(null, false);
        }

        public void UpdateDebugText()
        {
            if (!Debug)
                return;
            // Floor area is the sum of each triangle's area, taken as half the length of the cross
            // product of two of its edges.
            float area = 0;
            if (floorTriangles != null)
                for (int i = 0; i < floorTriangles.Count - 2; i += 3)
                {
                    area += Float3.Cross(floorTriangles[i + 1] - floorTriangles[i], floorTriangles[i + 2] - floorTriangles[i]).Length() / 2;
                }

            string planeHeights = "";
            foreach (float h in planeHeightsToCamera)
            {
                // Plane heights come relative to the camera, so adding the eye height gives their
                // absolute height.
                planeHeights += " " + (h + controller.EyePos.Y).ToString("0.##");
            }
            var dir = controller.GetViewDirection();
            // Pitch in degrees, from the vertical view component against the horizontal length;
            // looking straight ahead gives 0.
            var angle = Math.Atan2(dir.Y, dir.XZ.Length()) * 180.0 / Math.PI;
            string s = "fovy:" + controller.FieldOfViewY.ToString("0.###") + " pitch:" + angle.ToString("0")
                       + "\nFloor area: " + area.ToString("0.##") + "\nFound planes:" + planeHeights
                       + "\nEye height: " + controller.EyePos.Y.ToString("0.##")
                       + "\nModel floor height: " + roomFloorHeight.ToString("0.##")
                       + "\nWalls: " + walls.Count;
            setDebugText?.Invoke(s, true);
        }

        public void StartAligning()
        {
            IsAligning = true;
        }

        /// <summary>
        /// Returns true when the path walked since the last check has crossed the room outline an
        /// odd number of times, meaning the user has gone from one side of the outline to the
        /// other.
        /// </summary>
        public bool HasLeftRoom(Double2 currentXZPos)
        {
            // No check until the model is loaded, mapping is done and aligning is over, and the
            // user has moved at least 0.5 units since the last checked position.
            if (checkingLeftRoom || !loaded || IsAligning ||
                processingPoints || !GetStatus().Done
                || Math.Abs(lastRoomCheckPos.Dist(currentXZPos)) < 0.5)
            {
                return false;
            }

            checkingLeftRoom = true;
            int hits = 0;
            // Each outline edge is tested against the segment from the last checked position to
            // the current one. For example, one crossing gives hits 1, which is odd, so the user
            // has left; leaving and coming back gives 2, which is even.
            for (int i = 0; i < roomlines.Count; i += 2)
            {
                if (Tools2D.LineSegmentLineSegmentIntersection(roomlines[i].XZ.ToDouble2(), roomlines[i + 1].XZ.ToDouble2(), lastRoomCheckPos, currentXZPos) != null)
                {
                    hits++;
                }
            }
            // The current position becomes the start of the next segment, so crossings are never
            // counted twice.
            lastRoomCheckPos = currentXZPos;
            checkingLeftRoom = false;
            return hits % 2 != 0;
        }

        public List<Mesh3D> GetDebugMeshes()
        {
            List<Mesh3D> meshes = new List<Mesh3D>();
            if (loaded)
            {
                if (roomlines.Count > 0 && GetStatus().FloorFound)
                {
                    lock (roomlines)
                    {
                        // The outline mesh adds a vertical line from each edge's start point up to
                        // RoomMaxElevation, then the floor edges themselves.
                        if (roomLinesArray == null)
                        {
                            List<Float3> lines = new List<Float3>();
                            for (int i = 0; i < roomlines.Count; i += 2)
                            {
                                lines.Add(roomlines[i]);
                                lines.Add(roomlines[i] + new Float3(0, RoomMaxElevation - roomlines[i].Y, 0));
                            }
                            lines.AddRange(roomlines);
                            roomLinesArray = lines.ToArray();
                        }
                    }
                    // Outline colour shows the state: green once mapping is done, otherwise the
                    // info colour. Or-ing 0xff shifted by 24 forces the top byte of the colour to
                    // 0xff.
                    meshes.Add(new Mesh3D
                    {
                        Topology = Mesh3D.PrimitiveTopology.Lines,
                        Color = (GetStatus().Done ? CalbedexUtil.CalbedexGreenUint : CalbedexUtil.InfoColorUint) | 0xffu << 24,
                        LineWidth = 3,
                        Vertices = roomLinesArray
                    });
                    // The floor grid is only shown while mapping is in progress and at least two
                    // triangles are present.
                    if (!GetStatus().Done && floorTriangles.Count > 3)
                    {
                        if (gridTexture == null)
                        {
                            gridTexture = GetTexture("Common.AR.trigrid.png");
                        }
                        lock (floorTriangles)
                        {
                            // UVs are taken in map-local space: removing the horizontal map
                            // translation and the inverse Y rotation lets the grid texture move
                            // with the model rather than with the device.
                            var mapTranslationOffset = controller.MapTranslation.ToFloat3();
                            mapTranslationOffset.Y = 0;
                            var mapRotationOffset = Float4x4.Invert(Float4x4.CreateRotationY((float)controller.MapYRotation));
                            var textureCoords = floorTriangles.Select(p => (mapRotationOffset.TransformCoordinate(p - mapTranslationOffset)).XZ).ToArray();
                            meshes.Add(new Mesh3D
                            {
                                Topology = Mesh3D.PrimitiveTopology.Triangles,
                                Color = 0x33ffffff,
                                LineWidth = 3,
                                Vertices = floorTriangles.ToArray(),
                                Texture = gridTexture,
                                TextureCoords = textureCoords,
                                RepeatTexture = true
                            });
                        }
                    }
                }
            }
            if (!GetStatus().Done && walls != null && walls.Count > 0)
            {
                if (gridTexture == null)
                {
                    gridTexture = GetTexture("Common.AR.trigrid.png");
                }
                lock (wallLock)
                {
                    Float3 mapTranslationOffset = controller.MapTranslation.ToFloat3();
                    Float4x4 mapRotationOffset = Float4x4.Invert(Float4x4.CreateRotationY((float)controller.MapYRotation));
                    foreach (var wall in walls)
                    {
                        // Wall UVs use horizontal distance from the map origin as U and height as
                        // V, so the grid stays upright on vertical planes.
                        Float2[] textureCoords = wall.BoundaryTriangles.Select(p =>
                        {
                            Float3 localPos = mapRotationOffset.TransformCoordinate(p - mapTranslationOffset);
                            return new Float2(localPos.XZ.Dist(Float2.Zero), localPos.Y);
                        }).ToArray();
                        meshes.Add(new Mesh3D
                        {
                            Topology = Mesh3D.PrimitiveTopology.Triangles,
                            Color = 0x33ffffff,
                            LineWidth = 3,
                            Vertices = wall.BoundaryTriangles.ToArray(),
                            Texture = gridTexture,
                            TextureCoords = textureCoords,
                            RepeatTexture = true
                        });
                    }
                }
            }
            // Live point cloud, shown only until mapping completes.
            if (!GetStatus().Done && renderingPoints != null && renderingPoints.Length > 0)
            {
                lock (renderingPointsLock)
                {
                    meshes.Add(new Mesh3D
                    {
                        Topology = Mesh3D.PrimitiveTopology.Points,
                        Color = CalbedexUtil.CalbedexGreenUint | 0xffu << 24,
                        LineWidth = 10,
                        Vertices = renderingPoints,
                    });
                }
            }
            return meshes;
        }

        Texture GetTexture(string source)
        {
            // Loads an embedded resource from this assembly; the resource name is also passed as
            // the texture's name.
            return rendering.renderer.CreateTexture(GetType().Assembly.GetManifestResourceStream(source), source);
        }

        /// <summary>
        /// Resets the state to scanning again: clears the floor flag and buffered points and resets
        /// the manual floor offset, then reports the new status and redraws.
        /// </summary>
        internal void RestartAlignment()
        {
            mappingCompleted = false;
            floorFound = false;
            ClearPoints();
            StartAligning();
            floorHeightOffset = 0;
            rendering.RenderModelGeometry = false;
            StatusChanged?.Invoke(this, GetStatus());
            rendering.DebugMeshes = GetDebugMeshes();
        }


        /// <summary>
        /// The status event and debug meshes are made after mappingCompleted is set, so they
        /// already show the finished state (green outline, no grid or points). Model geometry is
        /// drawn only when the status is Done.
        /// </summary>
        public void MappingComplete()
        {
            mappingCompleted = true;
            StatusChanged?.Invoke(this, GetStatus());
            rendering.DebugMeshes = GetDebugMeshes();
            IsAligning = false;
            rendering.RenderModelGeometry = GetStatus().Done;
        }

        Double3 lastPanPos = Double3.Zero;
        /// <summary>
        /// A zero pan position tells Panning to re-anchor on its next call.
        /// </summary>
        internal void EndPanning()
        {
            lastPanPos = Double3.Zero;
        }

        /// <summary>
        /// Moves the map horizontally by the distance the view ray's hit on the model floor plane
        /// has moved since the previous call.
        /// </summary>
        internal void Panning(Double3 currentDir, Double2 deltaDistance, Double2 currentPanPos, Double2 screenResolution)
        {
            if (GetStatus().Done || !GetStatus().FloorFound)
                return; // Panning is only supported after we have the scan result 

            Double3 planeIntersection;
            if (!Tools3D.RayPlaneIntersection(currentDir, controller.EyePos,
                floorPlaneD,
                out planeIntersection))
                return;
            // Hits more than 10 units from the eye are ignored, because at a shallow angle a small
            // ray change makes a large jump.
            if (controller.EyePos.Dist(planeIntersection) > 10)
                return;
            // After EndPanning, lastPanPos is zero (length below 0.02), so the first hit only sets
            // the anchor and the delta is zero.
            if (lastPanPos.Length() < 0.02)
                lastPanPos = planeIntersection;
            var deltaPos = planeIntersection - lastPanPos;
            deltaPos.Y = 0;
            // When the ray points upward the hit moves the opposite way, so the delta is flipped
            // to keep the drag direction.
            if (currentDir.Y > 0)
                deltaPos *= -1;
            controller.MapTranslation -= deltaPos;
            // MapTranslation changes the floor plane's position relative to the ray, so the anchor
            // is taken again after the move.
            if (Tools3D.RayPlaneIntersection(currentDir, controller.EyePos, floorPlaneD, out planeIntersection))
                lastPanPos = planeIntersection;

            // Buffered points were placed against the old map pose, so they are dropped.
            ClearPoints();
            rendering.DebugMeshes = GetDebugMeshes();
        }

        /// <summary>
        /// Turns the map about the vertical axis through the point the centre ray hits: the ceiling
        /// plane when looking up, otherwise the floor plane.
        /// </summary>
        internal void Rotating(double angle, Double3 centerDir)
        {
            if (GetStatus().Done || !GetStatus().FloorFound)
                return; // Rotating is only supported after we have the scan result 

            var plane = centerDir.Y > 0 ? ceilingPlaneD : floorPlaneD;
            Double3 planeIntersection;
            if (!Tools3D.RayPlaneIntersection(centerDir, controller.EyePos,
                plane,
                out planeIntersection))
                return;
            // The eye-to-pivot vector is turned by -angle; the difference from the old eye
            // position, kept horizontal, is added to MapTranslation so the pivot stays where it is
            // on screen while MapYRotation changes by the same angle.
            var oldDir = controller.EyePos - planeIntersection;
            var newDir = Double4x4.CreateRotationY(-angle).TransformCoordinate(oldDir);
            var rotationOffset = planeIntersection + newDir - controller.EyePos;
            rotationOffset.Y = 0;
            controller.MapYRotation -= angle;
            controller.MapTranslation += rotationOffset;
            ClearPoints();
            rendering.DebugMeshes = GetDebugMeshes();
        }

        MappingStatus GetStatus()
        {
            return new MappingStatus
            {
                Aligning = IsAligning,
                FloorFound = floorFound,
                Done = mappingCompleted
            };
        }

        /// <summary>
        /// Snaps the model floor to a detected floor plane, and only while aligning and before
        /// mapping is complete.
        /// </summary>
        public void ReceiveFloorData(ARPlane floor, List<float> planeHeightsToCamera)
        {
            if (!IsAligning || mappingCompleted)
                return;
            this.floor = floor;
            this.planeHeightsToCamera = planeHeightsToCamera;
            // Needed shift = detected floor height + manual offset - model floor height. For
            // example, a floor at -1.4 with offset 0 and a model floor at 0.2 gives -1.6, and
            // MapTranslation.Y goes up by 1.6.
            double currentFloorHeight = floor.Center.Y;
            currentFloorHeight += floorHeightOffset / 100.0;
            if (roomlines != null && roomlines.Count > 0)
            {
                // Adjust to model
                currentFloorHeight -= (roomFloorHeight);
            }
            AdjustFloorHeight(currentFloorHeight);
            // The triangle list is replaced as a whole under the lock that GetDebugMeshes holds
            // while reading it.
            lock (floorTriangles)
            {
                floorTriangles = floor.BoundaryTriangles;
            }
            // The first floor found clears points gathered before it and raises StatusChanged
            // once; later floor updates raise no event.
            if (!floorFound)
            {
                floorFound = true;
                ClearPoints();
                StatusChanged?.Invoke(this, GetStatus());
            }
        }
        /// <summary>
        /// floorDelta is in hundredths: a delta of 5 moves the map down by 0.05 and is remembered
        /// for later floor updates.
        /// </summary>
        public void AdjustFloorOffset(int floorDelta)
        {
            floorHeightOffset += floorDelta;
            var floorOffset = floorDelta / 100.0;
            AdjustFloorHeight(floorOffset);
        }
        void AdjustFloorHeight(double heightAdjustment)
        {

            controller.MapTranslation -= new Double3(0.0, heightAdjustment, 0.0);
        }
        public void ReceiveWallData(List<ARPlane> walls)
        {
            // A null or empty wall list leaves the current walls in place.
            if (walls == null || walls.Count < 1 || !IsAligning || mappingCompleted)
                return;
            lock (wallLock)
            {
                this.walls = walls;
            }
        }

        /// <summary>
        /// Stores one frame of points in world space on a background task. Frames that arrive while
        /// the previous one is still being processed are dropped.
        /// </summary>
        public void ReceivePointCloudData(Controller controllerAtTime, int numpoints, Func<float[]> filldata, long timeStampInSeconds)
        {
            if (processingPoints || !loaded || !IsAligning || numpoints <= 0)
                return;
            processingPoints = true;
            // filldata is read on the calling thread before the task starts; the phone-to-world
            // pose is also captured at this time.
            float[] data = filldata();
            var phone2World = new Float4x4(controllerAtTime.Phone2World());
            new Task(() =>
            {
                try
                {
                    lock (pointsPerSecond)
                    {

                        // A new second moves to the next ring slot and overwrites it, so points
                        // older than POINTSSECONDS seconds are dropped. The duplicate set is
                        // reset, so duplicates are only removed within one second.
                        if (lastTimeStampInSeconds < timeStampInSeconds)
                        {
                            lastTimeStampInSeconds = timeStampInSeconds;
                            pointsListIndex = (pointsListIndex + 1) % POINTSSECONDS;
                            pointsPerSecond[pointsListIndex] = new List<Float3>(numpoints);
                            currentPointsPositions.Clear();
                        }
                        if (pointsPerSecond[pointsListIndex] == null)
                            pointsPerSecond[pointsListIndex] = new List<Float3>(numpoints);
                        var points = pointsPerSecond[pointsListIndex];
                        if (points.Capacity < points.Count + numpoints)
                        {
                            points.Capacity += numpoints;
                        }
                        // Points come four floats apart; only the first three (x, y, z) are used.
                        for (int i = 0, x = 0; i < numpoints; i++, x += 4)
                        {
                            var pos = new Float3(data[x], data[x + 1], data[x + 2]);
                            var globalpos = phone2World.TransformCoordinate(pos);
                            // Key for a cell of one tenth of a unit: each coordinate times 10 is
                            // wrapped by IEEERemainder into about ±32768, shifted by 65536 into
                            // 32768..98304 so it fits 17 bits, then packed at bits 34, 17 and 0.
                            // For example, X = 1.23 gives 12.3, then 12, then 65548.
                            long hashvalue = ((((long)Math.IEEERemainder(globalpos.X * 10, 65536) + 65536) << 34) +
                                (((long)Math.IEEERemainder(globalpos.Y * 10, 65536) + 65536) << 17) +
                                ((long)Math.IEEERemainder(globalpos.Z * 10, 65536) + 65536));

                            if (!currentPointsPositions.Contains(hashvalue))
                            {
                                points.Add(globalpos);
                                currentPointsPositions.Add(hashvalue);
                            }
                        }
                        lock (renderingPointsLock)
                        {
                            // Rebuilt after each frame from all slots that are not empty.
                            renderingPoints = pointsPerSecond.Where(x => x != null).SelectMany(x => x).ToArray();
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    processingPoints = false;
                }
            }).Start();
        }



        /// <summary>
        /// Empties every ring slot and restarts at slot 0. The duplicate set and last timestamp
        /// stay, so the next frame of the same second keeps filtering against earlier keys.
        /// </summary>
        void ClearPoints()
        {
            lock (pointsPerSecond)
            {
                Array.Clear(pointsPerSecond, 0, pointsPerSecond.Length);
                pointsListIndex = 0;
            }
        }



        int pointsListIndex = 0;
        HashSet<long> currentPointsPositions = new HashSet<long>();
        long lastTimeStampInSeconds;

        /// <summary>
        /// On a background task, finds the smallest model room whose floor plan contains the eye
        /// position and whose elevation range holds the eye height. It then stores that room's
        /// outline, its floor and top heights and its floor and ceiling planes, sets loaded and
        /// calls the callback.
        /// </summary>
        public void InitBimData(List<ViewRoom> buildingrooms, ViewUVTransformation room2site, Action callback)
        {
            Task.Run(() =>
            {
                // Eye position in model coordinates; room coordinates below are made relative to
                // it.
                Double3 currentEyePos = controller.EyePos + controller.RenderOffset;

                Double3 origin = ARUtilities.ToDouble3(room2site.Origin);
                Double3 uvec = ARUtilities.ToDouble3(room2site.UVec);
                Double3 vvec = ARUtilities.ToDouble3(room2site.VVec);

                roomlines.Clear();
                List<Float3> currentroomlines = new List<Float3>();
                double currentroomareavalue = 0;
                RoomInvalid = false;

                foreach (var room in buildingrooms)
                {

                    if (room.MinElevation > currentEyePos.Y || room.MaxElevation < currentEyePos.Y)
                    {
                        continue;
                    }
                    XElement elem;
                    double[] coords;
                    int[] indices;
                    try
                    {
                        elem = XElement.Parse(room.Triangles);
                        // Each room holds XML with flat lists: coords in pairs along the room's U
                        // and V vectors, and indices in triangle triples. Rooms whose XML can't be
                        // parsed are skipped.
                        coords = elem.Attribute("coords").Value.Split(' ').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                        indices = elem.Attribute("indices").Value.Split(' ').Select(int.Parse).ToArray();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    var XZcoords = new List<Double2>();
                    bool hitsroom = false;
                    for (int i = 0; i < coords.Length; i += 2)
                    {
                        XZcoords.Add((origin + uvec * coords[i] + vvec * coords[i + 1] - currentEyePos).XZ);
                    }
                    for (int i = 0; i < indices.Length; i += 3)
                    {
                        var p = XZcoords[indices[i]];
                        var q = XZcoords[indices[i + 1]];
                        var r = XZcoords[indices[i + 2]];

                        // The eye is at the origin of these relative coordinates, so the room
                        // contains the eye when any triangle contains (0,0).
                        hitsroom |= Tools2D.PointPolygonIntersection(Double2.Zero, new List<Double2>() { p, q, r });
                    }
                    if (!hitsroom)
                    {
                        continue;
                    }
                    // When rooms overlap, the smaller area wins: a smaller room replaces the lines
                    // gathered so far, and a larger one is skipped.
                    if (currentroomareavalue > 0)
                    {
                        if (currentroomareavalue > room.Area)
                        {
                            currentroomlines.Clear();
                        }
                        else
                        {
                            continue;
                        }
                    }
                    currentroomareavalue = room.Area;
                    Dictionary<KeyValuePair<int, int>, int> counters = new Dictionary<KeyValuePair<int, int>, int>();
                    // Counts each undirected edge once for each triangle that uses it, whichever
                    // way round it is listed.
                    Action<int, int> iter = (a, b) =>
                    {
                        KeyValuePair<int, int> keyValuePair = new KeyValuePair<int, int>(a, b);
                        KeyValuePair<int, int> keyValuePair2 = new KeyValuePair<int, int>(b, a);
                        if (counters.ContainsKey(keyValuePair))
                        {
                            counters[keyValuePair]++;
                            return;
                        }
                        if (counters.ContainsKey(keyValuePair2))
                        {
                            counters[keyValuePair2]++;
                            return;
                        }
                        counters[keyValuePair] = 1;
                    };
                    for (int k = 0; k < indices.Length; k += 3)
                    {
                        int g = indices[k];
                        int h = indices[k + 1];
                        int j = indices[k + 2];
                        iter(g, h);
                        iter(h, j);
                        iter(j, g);
                    }
                    Double3 eyePos = controller.EyePos;


                    foreach (KeyValuePair<KeyValuePair<int, int>, int> item in counters)
                    {
                        // Edges used by just one triangle form the outline. For example, a square
                        // split into (0,1,2) and (0,2,3) counts edge 0-2 twice and its four sides
                        // once, giving 8 endpoints.
                        if (item.Value == 1)
                        {
                            Double2 pointa = XZcoords[item.Key.Key];
                            Double2 pointb = XZcoords[item.Key.Value];
                            // Adding the eye position back without RenderOffset puts points in
                            // render space, matching the height, which also subtracts
                            // RenderOffset.Y.
                            currentroomlines.Add(new Float3((float)(pointa.X + eyePos.X), (float)(room.MinElevation - controller.RenderOffset.Y), (float)(pointa.Y + eyePos.Z)));
                            currentroomlines.Add(new Float3((float)(pointb.X + eyePos.X), (float)(room.MinElevation - controller.RenderOffset.Y), (float)(pointb.Y + eyePos.Z)));
                        }
                    }
                    // An outline with fewer than three edges (6 endpoints) can't enclose the eye.
                    // It is reported and flags RoomInvalid only when no valid outline was kept
                    // from an earlier room.
                    if (currentroomlines.Count < 6)
                    {
                        if (roomlines.Count < 6)
                        {
                            CalbedexUtil.ReportError("Invalid room found in model: " + room.DisplayName + " " + room.RoomNumber +
                                                  "(ExternalID: " + room.ExternalID + " BimID: " + room.BimID + ") ");
                            RoomInvalid = true;
                        }
                        continue;
                    }
                    roomlines.Clear();
                    roomlines.AddRange(currentroomlines);
                    RoomInvalid = false;
                    // The top height is at least 2.5 above the floor, even if the model gives a
                    // smaller height.
                    RoomMaxElevation = Math.Max(roomlines[0].Y + 2.5f, (float)(room.MaxElevation - controller.RenderOffset.Y));
                    roomFloorHeight = roomlines[0].Y;
                }
                if (roomlines.Count >= 6)
                {
                    // Starts HasLeftRoom's path at the current eye position, so a move from a
                    // stale position is not counted.
                    lastRoomCheckPos = controller.EyePos.XZ;
                }
                // The floor plane faces up at the model floor height. The ceiling plane faces
                // down, with the room height as its distance term. These are the planes Panning
                // and Rotating hit.
                ceilingPlaneD = new PlaneD(new Double3(0, -1.0, 0), RoomMaxElevation - roomFloorHeight);
                floorPlaneD = new PlaneD(new Double3(0, 1.0, 0), roomFloorHeight);
                loaded = true;
                callback();
            });
        }

    }
}
