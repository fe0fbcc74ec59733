/*
 * Keeps one lazily created DataCache instance built with the name "Photos"; the lock makes
 * concurrent first calls share that instance.
 */
using System;

namespace Common.Caching
{
    [Obsolete("Use DataCache.Instance")]
    public class PhotoCache : DataCache
    {
        private static PhotoCache _instance;
        static readonly object locker = new object();

        public PhotoCache()
            : base("Photos") { }

        public static PhotoCache Instance
        {
            get
            {
                lock (locker)
                {
                    return _instance ?? (_instance = new PhotoCache());
                }
            }
        }
    }
}
