/*
 * Holds a queued tile position and the retry count to pass to the provider.
 */
using Calbedex.Shared.Geometry3D;

namespace TileEngine.Core
{
    class TileRequest
    {
        public TileRequest(Double3 position)
        {
            this.Position = position;
        }

        public Double3 Position { get; set; }
        public int Retries { get; set; }
    }
}
