/*
 * Turns MR.Gestures pan and pinch events into a smoothed pan speed and a per-tick scale factor,
 * and passes them to a callback, with inertia after the fingers lift. Gesture events update shared
 * fields and call StartTick, which runs Tick once; the owner must keep calling Tick while it
 * returns true. A Down event resets all motion, so a new touch stops any glide in progress.
 */
using MR.Gestures;
using System;
using Xamarin.Forms;
using Calbedex.Shared.Geometry2D;

namespace Common.Utilities
{
    public class MultiTouchHandler
    {
        /// <summary>
        /// panoffset is the displacement for the interval since the previous Tick (speed times
        /// milliseconds); scale is a relative factor for that tick, where 1 means no zoom.
        /// </summary>
        public delegate void Callback(Double2 center, int fingers, Double2 panoffset, double scale);

        public double EaseOutScale { get; set; }
        public bool Disabled { get; set; }
        public static readonly double DefaultEaseOutScale = Device.RuntimePlatform == Device.iOS ? 0.92 : 0.93;

        protected Callback handler;

        public MultiTouchHandler(Callback callback, MR.Gestures.ContentView view = null)
        {
            EaseOutScale = DefaultEaseOutScale;
            handler = callback;
            if (view != null)
            {
                view.Panning += View_Panning;
                view.Pinching += View_Pinching;
                view.Pinched += View_Pinched;
                view.Panned += View_Panned;
				view.Down += View_Down;
            }
        }

		private void View_Down(object sender, DownUpEventArgs e)
		{
			animate = false;
			pos = speed = Double2.Zero;
			scale = 1.0;
			panning = false;
			pinching = false;
			// Resetting the timestamps makes the first pan or pinch measure its interval from the
			// touch-down.
			previousTick = previousPan = previousPinch = DateTime.Now;
			prevPanPos = Double2.Zero;
		}

        private void View_Panned(object sender, PanEventArgs e)
        {
            panning = false;
        }

        private void View_Pinched(object sender, PinchEventArgs e)
        {
            pinching = false;
        }

        private void View_Pinching(object sender, PinchEventArgs e)
        {
            pinching = true;
            DateTime now = DateTime.Now;
            // Exponential smoothing weighted by elapsed time as a share of SmoothMillis, clamped
            // to 0.01..1. With the default 44 ms, an event 22 ms after the last one gives scale =
            // 0.5*scale + 0.5*DeltaScale.
            double deltaT = Math.Min(1, Math.Max(0.01, (now - previousPinch).TotalMilliseconds / SmoothMillis));
            previousPinch = now;
            scale = scale * (1 - deltaT) + e.DeltaScale * deltaT;
            StartTick(e);
        }

        protected void View_Panning(object sender, PanEventArgs e)
        {
            panning = true;
            DateTime now = DateTime.Now;
            double deltaT = (now - previousPan).TotalMilliseconds;
            previousPan = now;
            // Skips events with the same timestamp, which would otherwise divide by zero.
            if (deltaT > 0)
            {
                // The sign of X is flipped while Y keeps its sign.
                Double2 newPanPos = new Double2(-e.TotalDistance.X, e.TotalDistance.Y);
                // Speed in distance units per millisecond, taken from the change in total distance
                // since the previous pan event.
                Double2 instantSpeed = (newPanPos - prevPanPos) * (1 / deltaT);
                prevPanPos = newPanPos;
                double deltaT2 = Math.Min(1, Math.Max(0.01, deltaT / SmoothMillis));
                speed = speed * (1 - deltaT2) + instantSpeed * deltaT2;
                StartTick(e);
            }
        }

        protected void StartTick(BaseGestureEventArgs e)
        {
            center = new Double2(e.Center.X, e.Center.Y);
            // A rise in finger count is taken at once, but a drop only after 100 ms without a rise
            // or repeat, so briefly lifting one finger of a pinch does not change the count passed
            // to the callback.
            if (numTouches <= e.NumberOfTouches || (DateTime.Now - previousNumTouchesTime).TotalMilliseconds > 100)
            {
                previousNumTouchesTime = DateTime.Now;
                numTouches = e.NumberOfTouches;
            }
            // Only the first event of a burst calls Tick; later ticks depend on the caller polling
            // Tick.
            if (!animate)
            {
                animate = true;
                previousTick = DateTime.Now;
                Tick();
            }
        }


        private bool animate;
        private bool panning;
        private bool pinching;
        private DateTime previousTick = DateTime.MinValue;
        private DateTime previousPan = DateTime.MinValue;
        private DateTime previousPinch = DateTime.MinValue;
        private int numTouches = 1;
        private DateTime previousNumTouchesTime = DateTime.MinValue;
        /// <summary>
        /// Smoothing window in milliseconds, used both for weighting and for the stale-event cutoff
        /// in Tick.
        /// </summary>
        public int SmoothMillis = 44;

        Double2 pos;
        Double2 speed;
        double scale;
        Double2 center;
        Double2 prevPanPos;

        public bool Tick()
        {
            if (Disabled)
            {
                speed = Double2.Zero;
                scale = 1;
                animate = false;
            }
            if (!animate)
                return false;
            DateTime now = DateTime.Now;
            double elapsedTime = Math.Max(0, (now - previousTick).TotalMilliseconds);
            previousTick = now;

            // Called before decay, so each tick uses the speed and scale built up since the last
            // tick.
            handler(center, numTouches, speed * elapsedTime, scale);

            if (!panning)
            {
                // Glide after release decays per 16 ms step: with 0.93 and 32 ms elapsed, speed is
                // multiplied by 0.93^2, about 0.865.
                speed *= Math.Pow(EaseOutScale, elapsedTime / 16);
            }
            else
            {
                // A finger held still sends no pan events, so once SmoothMillis passes, the speed
                // is zeroed and the motion stops.
                if ((now - previousPan).TotalMilliseconds > SmoothMillis)
                    speed = Double2.Zero;
            }
            if (!pinching)
            {
                scale = (scale - 1) * Math.Pow(EaseOutScale, elapsedTime / 16) + 1;
            }
            else
            {
                if ((now - previousPinch).TotalMilliseconds > SmoothMillis)
                    scale = 1;
            }

            // Stops animating once both motion and zoom are negligible; Tick then returns false
            // and the caller can stop polling.
            if (speed.Length() < 0.02 && Math.Abs(scale - 1) < 0.005)
                animate = false;
            return animate;
        }
    }

}
