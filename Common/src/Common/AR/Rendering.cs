/*
 * Composites the camera feed with model geometry for augmented reality. MakeRoomPlanes turns
 * paired room-outline points into cut planes (RoomPlanes) and grouped wall polygons (MaskWalls).
 * OnDisplay renders the model once into the TFB with those cut planes, then draws the camera image
 * and lets RenderFromTFB show the model only behind the walls most visible on screen. Pick uses
 * the same plane selection, so hits match what is drawn. The tfbready flag is shared by all three:
 * MakeRoomPlanes clears it so the next OnDisplay re-renders the TFB, and OnDisplay does nothing
 * until InitEngine has created engine.
 */
using Common.BimEngine;
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.AR
{

    /// <summary>
    /// Rendering object that deals with both background and model rendering
    /// </summary>
    public class Rendering
    {
        public IRenderer renderer;
        public ISceneRenderer engine;
        public Controller controller;

        /// <summary>
        /// Replaced as a whole by a successful MakeRoomPlanes call; each entry groups coplanar wall
        /// polygons under one plane.
        /// </summary>
        public List<MaskWall> MaskWalls = new List<MaskWall>();

        public Rendering(IRenderer r, Controller c)
        {
            renderer = r;
            controller = c;
            engine = null;
        }

        public List<Mesh3D> DebugMeshes;
        public List<Colored2DMesh> DebugMeshes2D;

        /// <summary>
        /// When false, OnDisplay draws only the camera feed (once the TFB is ready) and Pick
        /// returns 0.
        /// </summary>
        public bool RenderModelGeometry = true;
        /// <summary>
        /// Below 0.95 the model is drawn; above 0.05 the camera image is blended over it, so values
        /// between give a partial see-through model.
        /// </summary>
        public float SceneTransparency = 0;

        public void InitEngine()
        {
            engine = renderer.CreateSceneRenderer();
            engine.Set((Camera)controller);
        }

        /// <summary>
        /// Stays null until MakeRoomPlanes succeeds, and OnDisplay cannot render the TFB before
        /// then.
        /// </summary>
        public List<Float4> RoomPlanes = null;

        /// <summary>
        /// Set once the model has been rendered into the TFB with the current RoomPlanes; cleared
        /// when new room data arrives.
        /// </summary>
        bool tfbready;

        public bool OnDisplay(Rectangle rect, Texture camtexture)
        {
            if (engine == null)
                return false;
            // Pick reads this stored resolution for its projection, so it follows the last
            // OnDisplay size.
            controller.ScreenResolution = new Double2(rect.Width, rect.Height);
            Double2 resolution = controller.UpdateFOV(rect);

            var r = engine as ISceneRendererAR;

            // The model is rendered into the TFB once per set of room planes, not every frame.
            if (!tfbready && RoomPlanes != null)
            {
                r.RenderToTFB(RoomPlanes);
                tfbready = true;
            }

            if (camtexture != null)
            {

                // One oversized triangle covers the whole -1..1 clip square; for example, its
                // hypotenuse from (3,-1) to (-1,3) passes through the corner (1,1), and the part
                // beyond the window is clipped.
                Colored2DMesh mesh = new Colored2DMesh() { Color = 0xffffffff, Texture = camtexture, Topology = Colored2DMeshBase.PrimitiveTopology.Triangles, TriangleVertices = new Float2[] { new Float2(-1, -1), new Float2(3, -1), new Float2(-1, 3) }, TextureCoords = new Float2[3] };
                Float4x4 irotm = Float4x4.Invert(new Float4x4(controller.GetUIRotation()));

                for (int i = 0; i < 3; i++)
                {
                    // Swaps the vertex X and Y, divides by the resolution from UpdateFOV, undoes
                    // the UI rotation and halves the result.
                    Float2 p =
                        irotm.TransformCoordinate(new Float3(mesh.TriangleVertices[i].Y / (float)(resolution.X), mesh.TriangleVertices[i].X / (float)(resolution.Y), 0)).XY
                            * 0.5f;
                    // With an identity rotation and a resolution of (1,1), vertex (-1,-1) gives p
                    // = (-0.5,-0.5), so its texture coordinate is (1,1).
                    mesh.TextureCoords[i] = new Float2(0.5f, 0.5f) - p;
                }

                Double4x4 viewmatrix = controller.GetViewMatrix();
                Double4x4 projectiond = controller.GetProjectionMatrix(controller.ScreenResolution.X / controller.ScreenResolution.Y);
                Double4x4 viewproj = viewmatrix * projectiond;

                // Near-full transparency skips the model entirely, because the camera overlay
                // would hide it anyway.
                bool rendersceneinarbackground = RenderModelGeometry && SceneTransparency < 0.95;

                if (tfbready && rendersceneinarbackground) // selectively render model on top of camera feed
                {
                    // Recomputed every frame because wall visibility changes with the view.
                    List<Float4> maskplanes = SelectMaskPlanes(projectiond, viewproj);

                    // Builds window-pixel to texture mapping: along X the vertices span 4 clip
                    // units over 2 per screen width, so each pixel moves the texcoord by (tex1 -
                    // tex0) * 0.5 / rect.Width, offset by tex0.
                    Float2 texxyScale = (mesh.TextureCoords[1] - mesh.TextureCoords[0]) * (2.0f / (mesh.TriangleVertices[1].X - mesh.TriangleVertices[0].X) / rect.Width);
                    Float2 texxzScale = (mesh.TextureCoords[2] - mesh.TextureCoords[0]) * (2.0f / (mesh.TriangleVertices[2].Y - mesh.TriangleVertices[0].Y) / rect.Height);
                    Float3x3 texmatrix = new Float3x3(
                        texxyScale.X, texxyScale.Y, 0,
                        texxzScale.X, texxzScale.Y, 0,
                        mesh.TextureCoords[0].X, mesh.TextureCoords[0].Y, 1);

                    // The camera mesh is passed as the background fill, so it is drawn inside
                    // RenderFromTFB behind the masked model.
                    r.RenderFromTFB(
                        maskplanes,
                        mesh.Texture, texmatrix,
                        () =>
                        {
                            if (camtexture != null)
                                renderer.Render2DMeshes(new Colored2DMesh[] { mesh }, false);
                        },
                        false);

                    if (SceneTransparency > 0.05f)
                    {
                        renderer.SetBlending(true);

                        // Keeps RGB and puts SceneTransparency in alpha: 0.5 gives 127.5,
                        // truncated to 127, i.e. alpha byte 0x7F.
                        mesh.Color = (mesh.Color & 0xffffff) + (uint)Math.Min(255, Math.Max(0, SceneTransparency * 255)) * 0x1000000;
                        renderer.Render2DMeshes(new Colored2DMesh[] { mesh }, false);
                    }
                }
                else if (tfbready && !rendersceneinarbackground) // just render camera feed
                {
                    // Camera-only path; blending is switched off so the feed is drawn opaque.
                    renderer.SetBlending(false);
                    renderer.Render2DMeshes(new Colored2DMesh[] { mesh }, false);
                }



                // Debug meshes are drawn last without depth testing, and the blending and depth
                // states set here remain in effect afterwards.
                if (DebugMeshes != null)
                {
                    renderer.SetDepthTesting(false);
                    renderer.SetBlending(true);

                    renderer.Render3DMeshes(DebugMeshes.ToArray(), new Float4x4(viewproj));
                }
                if (DebugMeshes2D != null)
                {
                    renderer.SetBlending(true);
                    renderer.Render2DMeshes(DebugMeshes2D.ToArray(), false);
                }
            }

            // Returns false until RoomPlanes exist, even when the camera image was available.
            return tfbready; // return true when both camera and model have been completely rendered
        }

        /// <summary>
        /// Ranks the mask walls by the projected screen area of their polygons after clipping to the view frustum,
        /// and returns their planes, largest area first. Walls that are not visible are left out.
        /// </summary>
        /// <param name="projectiond"></param>
        /// <param name="viewproj"></param>
        /// <returns></returns>

        List<Float4> SelectMaskPlanes(Double4x4 projectiond, Double4x4 viewproj)
        {

            ViewFrustum vf = new ViewFrustum();
            vf.SetFrustum(projectiond);

            // The up vector is the view rotation applied to +Y, so the frustum follows device
            // roll.
            vf.SetView(controller.EyePos, controller.EyePos + controller.GetViewDirection(), controller.GetViewRotation().TransformCoordinate(new Double3(0, 1, 0)));

            List<KeyValuePair<double, Float4>> res = new List<KeyValuePair<double, Float4>>();

            // for each plane defining the room area...
            foreach (var mw in MaskWalls)
            {
                double rank = 0;

                foreach (var polygon in mw.polygons)
                {

                    // clip polygon to the view frustum and accumulate its projected area
                    var outvertices = vf.ClipPolygon(polygon).Select(x => viewproj.TransformCoordinate(x).XY).ToList();
                    // Math.Max drops negative signed areas, so a polygon whose projected winding
                    // gives a negative area adds nothing to the rank.
                    rank += Math.Max(0, Tools2D.Area2D(outvertices));
                }

                // Walls with no visible area are left out; the rank is narrowed to float before it
                // is stored as the sort key.
                if (rank > 0)
                    res.Add(new KeyValuePair<double, Float4>((float)rank, mw.Plane));
            }

            return res.OrderByDescending(x => x.Key).Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Create bounding elements of the the contour created from the 2D lines.
        /// Since we dont have the accurate normals for each line, we find the direction of the planes by using convex hull algorithm.
        /// </summary>
        /// <param name="lines"></param>
        /// <param name="maxelevation"></param>
        public void MakeRoomPlanes(List<Float3> lines, float maxelevation)
        {

            // Input is a flat list of segment endpoint pairs; the first point's Y is taken as the
            // floor height. Empty input throws inside the try.
            try
            {

                // The hull is computed on the XZ footprint only, ignoring heights.
                List<Double2> hull = Geometry2DUtils.GetConvexHull(lines.Select(x => new Double2(x.X, x.Z)).ToList(), 0.03);

                var d = Tools2D.Area2D(hull);

                List<Float4> roomplanes = new List<Float4>();
                List<Float3> l = new List<Float3>();
                for (int i = 0; i < hull.Count; i++)
                {

                    Float3 v0 = new Float3((float)hull[i].X, lines[0].Y, (float)hull[i].Y);
                    Float3 v1 = new Float3((float)hull[(i + 1) % hull.Count].X, lines[0].Y, (float)hull[(i + 1) % hull.Count].Y);
                    // The normal is horizontal and perpendicular to the edge; an edge along +X
                    // gives (1,0,0)×(0,1,0) = (0,0,1). The value w = -n·v0 makes n·p + w zero on
                    // the wall.
                    Float3 normal = Float3.Normalize(Float3.Cross(v1 - v0, new Float3(0, 1, 0)));
                    var w = -normal.Dot(v0);

                    if (roomplanes.Count >= 1)
                    {
                        // Skips an edge when its normal is within 0.0001 of the last kept plane
                        // and the last W exceeds the new one by no more than 0.01.
                        if (!(roomplanes[roomplanes.Count - 1].XYZ.Dist(normal) > 0.0001 || roomplanes[roomplanes.Count - 1].W - w > 0.01) ) // enters here for problematic lines that might break convex hull assumption
                        {
                            continue;
                        }
                    }

                    l.Add(v0);
                    l.Add(v1);

                    roomplanes.Add(new Float4(normal, w));
                }

                // With unit normals, adding 0.9 to W moves each plane 0.9 units against its
                // normal.
                for (int i = 0; i < roomplanes.Count; i++)
                    roomplanes[i] = roomplanes[i] + new Float4(0, 0, 0, 0.9f);

                // another debug feature; this should help with rendering order (model is not rendered inside large walls, but perpendicular planes still in the way)
                List<Float4> sorteddebugplanes = new List<Float4>();

                // Greedy ordering: the first pick is always index 0, then each step takes the
                // plane whose largest dot with already-picked normals is smallest. Normals
                // +Z,+X,-Z,-X give +Z, -Z, +X, -X, with ties keeping the lower index.
                while (roomplanes.Any())
                {

                    // find out plane that has lowest dotproduct to the pos of all added planes
                    float mn = 100;
                    int s = 0;
                    for (int i = 0; i < roomplanes.Count; i++)
                    {
                        float mx = -100;
                        foreach (Float4 vr in sorteddebugplanes)
                            mx = Math.Max(mx, vr.XYZ.Dot(roomplanes[i].XYZ));
                        if (mx < mn)
                        {
                            mn = mx;
                            s = i;
                        }
                    }

                    sorteddebugplanes.Add(roomplanes[s]);
                    roomplanes.RemoveAt(s);
                }

                // Floor plane: p.y - floorY is zero at the floor. The ceiling plane below sits at
                // maxelevation + 0.9.
                sorteddebugplanes.Add(new Float4(0, 1, 0, -lines[0].Y));
                sorteddebugplanes.Add(new Float4(0, -1, 0, maxelevation + 0.9f));
                RoomPlanes = sorteddebugplanes;


                // for areas where 3D element approximations fail; we need to do detailed ray-masknode intersections
                List<MaskWall> mws = new List<MaskWall>();
                // Steps through endpoint pairs, so an odd final point is ignored, and segments
                // shorter than 1.0 are skipped.
                for (int i = 0; i < lines.Count - 1; i+=2)
                {
                    Float3 v0 = lines[i];
                    Float3 v1 = lines[i + 1];
                    if (v0.Dist(v1) < 1.0f)
                        continue;
                    Float3 normal = Float3.Normalize(Float3.Cross(v1 - v0, new Float3(0, 1, 0)));
                    List<Double3> polygon = new List<Double3>();
                    for (int j = 0; j < 4; j++)
                    {
                        // Quad runs v0 bottom, v0 top, v1 top, v1 bottom; the bottom corners keep
                        // each point's own Y.
                        polygon.Add(
                            j == 0 ? new Double3(v0.X, v0.Y, v0.Z) :
                            j == 1 ? new Double3(v0.X, maxelevation, v0.Z) :
                            j == 2 ? new Double3(v1.X, maxelevation, v1.Z) :
                            new Double3(v1.X, v1.Y, v1.Z));
                    }

                    // A segment joins an existing wall when the normals have a dot product above
                    // 0.99 (about 8 degrees apart) and v0 lies within 0.02 of that plane.
                    MaskWall mw = null;
                    foreach (var x in mws)
                        if (x.Plane.XYZ.Dot(normal) > 0.99)
                        {
                            if (Math.Abs(x.Plane.XYZ.Dot(v0) + x.Plane.W) < 0.02)
                            {
                                mw = x;
                                break;
                            }
                        }
                    if (mw == null)
                    {
                        mw = new MaskWall { Plane = new Float4(normal, -normal.Dot(v0)) };
                        mws.Add(mw);
                    }

                    mw.polygons.Add(polygon);
                }

                // generate floor and ceiling (assumption - area is not a "hole"; there is always a room above the area)
                List<Double3> floorpolygon = new List<Double3>();
                List<Double3> ceilingpolygon = new List<Double3>();

                // The floor is a 2000 by 2000 square at floor height, large enough to act as
                // unbounded.
                floorpolygon.Add(new Double3(-1000, lines[0].Y, -1000));
                floorpolygon.Add(new Double3(1000, lines[0].Y, -1000));
                floorpolygon.Add(new Double3(1000, lines[0].Y, 1000));
                floorpolygon.Add(new Double3(-1000, lines[0].Y, 1000));

                MaskWall fl = new MaskWall { Plane = new Float4(0, 1, 0, -lines[0].Y) };
                fl.polygons.Add(floorpolygon);
                mws.Add(fl);

                foreach (var x in floorpolygon)
                    ceilingpolygon.Add(new Double3(x.X, maxelevation, x.Z));
                // Reversing the copied floor corners flips the winding, matching the
                // downward-facing ceiling plane.
                ceilingpolygon.Reverse();
                MaskWall cl = new MaskWall { Plane = new Float4(0, -1, 0, maxelevation) };
                cl.polygons.Add(ceilingpolygon);
                mws.Add(cl);

                MaskWalls = mws;
                // If an exception occurs after RoomPlanes is assigned, MaskWalls and tfbready from
                // the previous call are kept.
                tfbready = false;
            }
            catch (Exception)
            {
                // tough luck
            }
        }


        /// <summary>
        /// One plane plus every coplanar wall quad merged into it; SelectMaskPlanes ranks the quads
        /// together.
        /// </summary>
        public class MaskWall
        {
            public Float4 Plane;
            public List<List<Double3>> polygons = new List<List<Double3>>();
        }


        /// <summary>
        /// Out values are zeroed first, so the early return yields zero vectors.
        /// </summary>
        public int Pick(Float3 origin, Float3 dir, out Float3 hitpos, out Float3 hitnormal)
        {
            hitpos = hitnormal = Float3.Zero;

            if (!RenderModelGeometry)
                return 0;

            Double4x4 viewmatrix = controller.GetViewMatrix();
            Double4x4 projectiond = controller.GetProjectionMatrix(controller.ScreenResolution.X / controller.ScreenResolution.Y);
            Double4x4 viewproj = viewmatrix * projectiond;

            // With a ready TFB, picking uses the same ranked mask planes as OnDisplay, so only the
            // visible model is hit; otherwise it falls back to the plain engine raycast.
            if (tfbready)
            {
                List<Float4> maskplanes =  SelectMaskPlanes(projectiond, viewproj);
                return ((ISceneRendererAR)engine).PickFromTFB(maskplanes, origin, dir, out hitpos, out hitnormal);
            }
            else
                return engine.Pick(origin, dir, out hitpos, out hitnormal);
        }
    }
}
