/*
 * Serves as the base for render passes that collect scene objects between clears. Enqueue appends
 * an object and sets Dirty, while Clear swaps in a new empty list and resets Dirty.
 */
using System.Collections.Generic;
using Common.DependencyServices;
using TileEngine.SceneObjects;

namespace TileEngine.RenderAlgorithms
{
    public abstract class RenderAlgorithmBase
    {
        public abstract void Render();

        public bool Dirty { get; private set; }

        public IRenderer Renderer { get; set; }

        internal void Clear()
        {
            SceneObjects = new List<SceneObject>();
            Dirty = false;
        }

        internal void Enqueue(SceneObject sceneObject)
        {
            SceneObjects.Add(sceneObject);
            Dirty = true;
        }

        public List<SceneObject> SceneObjects = new List<SceneObject>();
    }
}
