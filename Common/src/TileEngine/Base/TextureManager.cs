/*
 * Throttles texture creation while frames are being drawn and postpones texture disposal to the
 * end of each frame. EndOfFrame records the frame time and empties a thread-safe stack of textures
 * queued by SetForDisposal.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Common.DependencyServices;

namespace TileEngine.Base
{
    public class TextureManager
    {
        private IRenderer renderer;
        private int creationCount;
        private int currentlyLoading;
        private ConcurrentStack<Texture> texturesForDispose = new ConcurrentStack<Texture>();

        public TextureManager(IRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>
        /// Starts at MinValue, so calls made before the first EndOfFrame skip the lock.
        /// </summary>
        private DateTime LastFrameTime = DateTime.MinValue;
        private DateTime LastMovementTime = DateTime.MinValue;
        private Object locker = new object();

        public Texture CreateTexture(MemoryStream bitmapData, string url)
        {
            while (true)
            {
                // If no frame has ended for over 200 ms, rendering is taken as idle and the
                // texture is created at once.
                if ((DateTime.Now - LastFrameTime).TotalMilliseconds > 200)
                {
                    return renderer.CreateTexture(bitmapData, url);
                }

                // Waits up to 30 ms for the lock. On timeout it loops and re-checks the 200 ms
                // gap, so creation can still go ahead without the lock once frames stop.
                if (!Monitor.TryEnter(locker, 30))
                {
                    continue;
                }

                try
                {
                    return renderer.CreateTexture(bitmapData, url);
                }
                finally
                {
                    Monitor.Exit(locker);
                }
            }
        }


        /// <summary>
        /// Defers disposal so the texture stays usable until the current frame ends. The concurrent
        /// stack lets any thread queue textures.
        /// </summary>
        public void SetForDisposal(Texture tex)
        {
            texturesForDispose.Push(tex);
        }

        public void EndOfFrame()
        {
            LastFrameTime = DateTime.Now;
            LastMovementTime = DateTime.Now;

            creationCount = 0;

            //Dispose for real
            Texture item;
            // Drains the stack, disposing each queued texture once.
            while (texturesForDispose.TryPop(out item))
            {
                item.Dispose();
            }
        }
    }
}
