/*
 * Pairs a tile position held as a Double3 with a settable retry count that starts at zero.
 */
using Calbedex.Shared.Geometry3D;

namespace TileRender.DataModel.Core.TileLoadPriorityStrategy
{
    class TileRequest
    {
        public Double3 Position { get; set; }
        public int Retries {get; set; }

        public TileRequest(Double3 position)
        {
            Position = position;
        }
    }
}
