/*
 * Stores a box as two Float3 corner points, Min and Max, unchecked.
 */
using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Geometry2D;

namespace Common.BimEngine
{
    public class BoundingBox
    {
        public Float3 Min;
        public Float3 Max;
    }
}
