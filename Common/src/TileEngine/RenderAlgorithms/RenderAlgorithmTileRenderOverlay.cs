/*
 * Draws each queued scene object through the renderer. Its colored meshes are sent together with
 * the object's SDF flag, then its textured quads are drawn. Either list is skipped when it is
 * null.
 */
using System.Collections.Concurrent;
using TileEngine.RenderAlgorithms;
using Common.DependencyServices;
using Calbedex.Shared.Geometry3D;
using TileEngine.Tile;
using TileEngine.SceneObjects;

namespace TileEngine.RenderAlgorithms
{
    public class RenderAlgorithmTileRenderOverlay : RenderAlgorithmBase
    {
        public override void Render()
        {
            foreach (var sceneObject in SceneObjects)
            {
                if (sceneObject.Meshes != null)
                    Renderer.Render2DMeshes(sceneObject.Meshes.ToArray(), sceneObject.SDFMode);
                if (sceneObject.Quads != null)
                    Renderer.RenderQuads(sceneObject.Quads.ToArray());
            }
        }
    }
}
