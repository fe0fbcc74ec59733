/*
 * Builds a 4x4 transform by appending matrices and raises Dirty on every change, so derived
 * classes can tell when the transform needs re-applying.
 */
using Calbedex.Shared.Geometry3D;

namespace TileEngine.Base
{
    class Transformable
    {
        public Double4x4 Transform { get; protected set; }
        protected bool Dirty { get; set; }

        public void Identity()
        {
            Transform = Double4x4.Identity;
            Dirty = true;
        }

        public void AppendTranslation(double tx, double ty, double tz)
        {
            // Each new matrix is multiplied on the right of the current transform, so the order of
            // Append calls changes the result. Identity starts a new chain.
            Transform *= Double4x4.CreateTranslation(new Double3(tx, ty, tz));
            Dirty = true;
        }

        public void AppendScale(double sx, double sy, double sz)
        {
            Transform *= Double4x4.CreateScaling(new Double3(sx, sy, sz));
            Dirty = true;
        }

        public void AppendRotation(double degrees, Double3 axis)
        {
            Transform *= Double4x4.CreateAxisRotation(degrees, axis);
            Dirty = true;
        }
    }
}
