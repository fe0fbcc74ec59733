/*
 * Process-wide instance of the shared data cache named TileCache. Instance creates it on first use
 * under a static lock, so concurrent first calls get one instance.
 */
using Common.Caching;

namespace TileEngine.TileProvider
{
    // Maintains a soft cache of downloaded tiles, eg. downloaded bytes
    public class TileCache : DataCache
    {
        static TileCache _instance;
       
        public static TileCache Instance
        {
            get
            {
                lock (locker)
                {
                    return _instance ?? (_instance = new TileCache());
                }
            }
        }

        static object locker = new object();

        public TileCache() : base("TileCache")
        {

        }
    }
}
