/*
 * Holds one renderable item: colored meshes, textured quads and an SDF mode flag.
 */
using System.Collections.Generic;
using Common.DependencyServices;

namespace TileEngine.SceneObjects
{
    public class SceneObject
    {
        public List<Colored2DMesh> Meshes;
        public List<TexturedQuad> Quads;
        public bool SDFMode;
    }
}
