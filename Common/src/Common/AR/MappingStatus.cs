/*
 * Flags for alignment progress: aligning, floor found and done.
 */
using Common.BimEngine;
using Calbedex.Shared.Geometry3D;
using Calbedex.Shared.Geometry2D;

namespace Common.AR
{
    public class MappingStatus
    {
        public bool Aligning;
        public bool FloorFound;
        public bool Done;
    }
}
