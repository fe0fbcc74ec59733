using Calbedex.Shared.Geometry3D;

namespace Common.BimEngine
{
    /// <summary>
    /// Center of the bounding sphere and its radius, used in object selection.
    /// </summary>
    public struct BoundingSphere
    {
        /// <summary>
        /// The center of the sphere in meters
        /// </summary>
        public Float3 Center;

        /// <summary>
        /// The radius of the bounding sphere in meters.
        /// </summary>
        public float Radius;
    }
}
