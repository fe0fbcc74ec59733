/*
 * Result of a tap pick: hit ID, surface normal, hit position, tap point.
 */
using Calbedex.Shared.Geometry2D;
using Calbedex.Shared.Geometry3D;

namespace Common.AR
{
    public class PickInfo
    {
        public int ID;
        public Double3 Normal;
        public Double3 Position;
        public Double2 ClickPosition;
    }
}
