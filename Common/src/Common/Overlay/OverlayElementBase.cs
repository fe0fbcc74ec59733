/*
 * Defines the state every overlay element shares and the hooks a renderer calls on it:
 * hit-testing, adding transformed meshes and disposing. PolygonOverlayElement is a filled and
 * optionally outlined polygon. Its constructor converts map coordinates once into level-zero pixel
 * offsets. It triangulates them, or takes them as a ready triangle list. The first draw that has a
 * renderer uploads fill and outline as GPU meshes, and later draws reuse those meshes with the new
 * transform. Dispose releases whichever meshes were uploaded.
 */
using Common.DependencyServices;
using Calbedex.Shared.Geometry2D;
using System;
using System.Collections.Generic;
using TileEngine.TileProvider;

namespace Common.Overlay
{
    public abstract class OverlayElementBase
    {
        public Double2 Origin { get; protected set; } = Double2.Zero;
        public int OriginLevel { get; protected set; }
        /// <summary>
        /// Get-only and never assigned elsewhere here, so it stays (1, 1) for every element.
        /// </summary>
        public Double2 Size { get; } = new Double2(1.0, 1.0);
        public double Rotation { get; set; }
        public bool Visible { get; set; } = true;
        public bool SdfMode { get; set; }
        public bool ScaleWithZoom { get; set; } = true;
        /// <summary>
        /// Public mutable field read by BitmapOverlayElement as the view size in pixels when
        /// scaling UI sizes.
        /// </summary>
        public Common.BitmapFont.Int2 ViewSize;

        /// <summary>
        /// Gets the bounding box in the map space.
        /// </summary>
        public AABS MapSpaceBoundingBox { get; protected set; }

        public abstract void Dispose();
        public abstract bool ContainsPoint(Double2 mapSpacePoint, double uiToTilePixelScale);
        /// <summary>
        /// The default adds nothing, so a subclass that does not override it never draws.
        /// </summary>
        public virtual void AddTransformedMeshes(Float3x3 transform, List<Colored2DMeshBase> meshes, List<TexturedQuad> quads, ref float depth, IRenderer renderer = null)
        {

        }
    }

    public class PolygonOverlayElement : OverlayElementBase
    {
        private List<Float2> TriangleVertices;
        private List<Float2> LineVertices;

        public  TileProviderBase TileProvider { get; set; }
        private Colored2DMeshGPU triangleMesh;
        private Colored2DMeshGPU lineMesh;
        /// <summary>
        /// A null Color skips the fill entirely when meshes are added.
        /// </summary>
        private uint? _color = 0xFFFFFFFF;
        public uint? Color
        {
            get => _color;
            // Pushes a non-null value into any mesh already uploaded, because the colour is
            // otherwise fixed at upload; a null value leaves the uploaded meshes as they are.
            set
            {
                _color = value;
                if (value != null)
                {
                    if (triangleMesh != null)
                        triangleMesh.Color = (uint)value;
                    if (lineMesh != null)
                        lineMesh.Color = (uint)value;
                }
            }
        }
        /// <summary>
        /// StrokeColor and StrokeWidth are read only when the outline mesh is first uploaded, so
        /// changing them afterwards does not change an existing outline.
        /// </summary>
        public uint? StrokeColor { get; set; }
        public float StrokeWidth { get; set; } = 1.0f;

        /// <summary>
        /// Vertices are kept in level-zero pixel space from here on; the optional lineVertices list
        /// overrides the generated outline only when triangulating.
        /// </summary>
        public PolygonOverlayElement(TileProviderBase tileProvider, List<Double2> mapCoords, bool triangulate, List<Double2> lineVertices = null)
        {
            TileProvider = tileProvider;

            List<Double2> transformedCoords = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(mapCoords, (Double2 x) => tileProvider.GetPixelOffset(Double2.Zero, x, 0)));
            var lineVerts = lineVertices != null ? System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(System.Linq.Enumerable.Select(lineVertices, (Double2 x) => tileProvider.GetPixelOffset(Double2.Zero, x, 0)), (Double2 p) => new Float2(p))) : null;
            if (triangulate)
            {
                LineVertices = lineVerts ?? GetLineVertices(transformedCoords);
                // Triangulation returns indices into transformedCoords, three per triangle, and
                // each index is resolved to its vertex to give a flat triangle list.
                int[] tri = Mesher2DLibTess.Triangulate(new List<List<Double2>> { transformedCoords });
                TriangleVertices = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(tri, (int index) => new Float2(transformedCoords[index])));
            }
            else
            {
                // Without triangulation the coordinates must already come in groups of three
                // forming triangles, and an outline exists only if lineVertices was given.
                TriangleVertices = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(transformedCoords, new Func<Double2, Float2>((Double2 p) => new Float2(p))));
                LineVertices = lineVerts;
            }

            // The bounding box stays in map coordinates rather than pixels and also covers the
            // outline points.
            MapSpaceBoundingBox = new AABS();
            MapSpaceBoundingBox.Update(mapCoords);
            if (lineVertices != null)
                MapSpaceBoundingBox.Update(lineVertices);
        }

        public override void Dispose()
        {
            if (triangleMesh != null)
                triangleMesh.Dispose();
            if (lineMesh != null)
                lineMesh.Dispose();
        }

        public override bool ContainsPoint(Double2 mapSpacePoint, double uiToTilePixelScale)
        {
            // The point is converted the same way as the vertices, so it can be compared with them
            // in level-zero pixel space.
            Double2 point = TileProvider.GetPixelOffset(Double2.Zero, mapSpacePoint, 0);

            List<Double2> triVertices = new List<Double2> { Double2.Zero, Double2.Zero, Double2.Zero };
            // Tests each group of three vertices as one triangle and stops at the first hit;
            // integer division means up to two trailing vertices are never tested.
            for (int i = 0; i < TriangleVertices.Count / 3; i++)
            {
                triVertices[0] = TriangleVertices[(i * 3)].ToDouble2();
                triVertices[1] = TriangleVertices[(i * 3) + 1].ToDouble2();
                triVertices[2] = TriangleVertices[(i * 3) + 2].ToDouble2();
                if (Tools2D.PointPolygonIntersection(point, triVertices))
                    return true;
            }
            return false;
        }

        public override void AddTransformedMeshes(Float3x3 transform, List<Colored2DMeshBase> meshes, List<TexturedQuad> quads, ref float depth, IRenderer renderer = null)
        {
            if (Color != null)
            {
                // The upload happens on the first call with a fill colour, and renderer must be
                // non-null on that call; the cached mesh is reused by every later call.
                if (triangleMesh == null) // upload to gpu
                {
                    Colored2DMesh mesh = new Colored2DMesh
                    {
                        TriangleVertices = TriangleVertices.ToArray(),
                        Topology = Colored2DMeshBase.PrimitiveTopology.Triangles,
                        Color = (uint)Color
                    };
                    triangleMesh = renderer.UploadGPUMesh(mesh);
                }
                if (((Color >> 24) & 255) < 256)
                {
                    // depth is shared by reference across elements, so each fill drawn takes a
                    // slot 0.01 lower than the one before.
                    depth -= 0.01f;
                    triangleMesh.Depth = depth;
                }
                // Only the transform changes per draw, so the vertex data stays uploaded while the
                // view moves.
                triangleMesh.Transform = transform;
                meshes.Add(triangleMesh);
            }

            if (StrokeColor != null && LineVertices != null)
            {
                // The outline is uploaded as a line list, two vertices per segment, with the
                // stroke colour and width of this moment.
                if (lineMesh == null) // upload to gpu
                {
                    Colored2DMesh mesh = new Colored2DMesh
                    {
                        TriangleVertices = LineVertices.ToArray(),
                        Topology = Colored2DMeshBase.PrimitiveTopology.Lines,
                        Color = (uint)StrokeColor,
                        LineWidth = StrokeWidth
                    };
                    lineMesh = renderer.UploadGPUMesh(mesh);
                }
                lineMesh.Transform = transform;
                meshes.Add(lineMesh);
            }
        }

        /// <summary>
        /// Builds line-list pairs for consecutive vertices and then one pair closing the loop: for
        /// A, B, C it yields A-B, B-C and A-C. An empty list makes First throw.
        /// </summary>
        private List<Float2> GetLineVertices(List<Double2> polygonVertices)
        {
            List<Double2> linePoints = new List<Double2>();
            for (int i = 0; i <= polygonVertices.Count - 2; i++)
            {
                Double2 point = polygonVertices[i];
                Double2 nextPoint = polygonVertices[i + 1];
                linePoints.Add(point);
                linePoints.Add(nextPoint);
            }
            linePoints.Add(System.Linq.Enumerable.First(polygonVertices));
            linePoints.Add(System.Linq.Enumerable.Last(polygonVertices));

            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(linePoints, (Double2 v) => new Float2(v)));
        }
    }
}
