/*
 * Turns pan and rotate gesture events from an MR.Gestures ContentView into smoothed motion and
 * reports it through one callback. Panning only counts once the total drag passes a distance
 * threshold. Its speed is blended with earlier samples, and rotation deltas are blended after
 * outliers are filtered out. Each gesture event calls StartTick, which records the center and
 * finger count and, if idle, calls Tick once; the owner must keep calling Tick while it returns
 * true. Tick sends the offset for the elapsed time, then clears speed or rotation once their
 * gesture has ended or gone quiet for SmoothMillis.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Calbedex.Shared.Geometry2D;
using MR.Gestures;
using XamarinPoint = Xamarin.Forms.Point;

namespace Common.AR
{
    public class ARMultiTouchHandler
    {
        /// <summary>
        /// Arguments are the gesture center, the accepted finger count, the pan offset since the
        /// previous tick (speed times elapsed milliseconds) and the current smoothed rotation
        /// delta.
        /// </summary>
        public delegate void ARMTCallback(Double2 center, int fingers, Double2 panoffset, double rotation);
        protected ARMTCallback handler;
        public bool Disabled { get; set; }
        bool animate;
        bool panning;
        bool rotating;
        Double2 pos = Double2.Zero;//translation
        /// <summary>
        /// Smoothed pan velocity in gesture distance units per millisecond.
        /// </summary>
        Double2 speed = Double2.Zero;//translation
        double rotation;
        Double2 center = Double2.Zero;
        DateTime previousTick = DateTime.MinValue;
        DateTime previousPanTime = DateTime.MinValue;
        DateTime previousRotationTime = DateTime.MinValue;
        Double2 prevPanPos = Double2.Zero;//translation
        int numTouches = 1;
        DateTime previousNumTouchesTime = DateTime.MinValue;
        // The latest 10 rotation values are stored; their average replaces outlier values
        List<double> previousRotations = new List<double>();

        /// <summary>
        /// Time constant in milliseconds: an event gap of this length gives the new sample full
        /// weight, and Tick drops speed or rotation once no event of its kind has come for this
        /// long.
        /// </summary>
        public int SmoothMillis = 44;
        /// <summary>
        /// Without a view no events are wired, so motion only starts through StartTick.
        /// </summary>
        public ARMultiTouchHandler(ARMTCallback callback, ContentView view = null)
        {
            handler = callback;
            if (view != null)
            {
                view.Panning += View_Panning;
                view.Rotating += View_Rotating;
                view.Panned += View_Panned;
                view.Rotated += View_Rotated;
                view.Down += View_Down;
            }
        }

        /// <summary>
        /// Drag distance a pan must exceed before it counts: 30 for one finger, 60 for any other
        /// count, including zero.
        /// </summary>
        private static double Threshold(int count)
        {
            switch (count)
            {
                case 1:
                    return 30.0;
                default:
                    return 60.0;
            }
        }

        /// <summary>
        /// Rotation state is reset on every touch-down, but pan state only when at most one finger
        /// is down, so adding a second finger keeps the running pan.
        /// </summary>
        void View_Down(object sender, DownUpEventArgs e)
        {
            rotation = 0;
            rotating = false;
            previousRotationTime = DateTime.Now;
            previousRotations.Clear();
            if (e.NumberOfTouches <= 1)
            {
                animate = false;
                pos = speed = Double2.Zero;
                panning = false;
                previousTick = previousPanTime = DateTime.Now;
                prevPanPos = Double2.Zero;
            }
        }
        void View_Rotated(object sender, RotateEventArgs e)
        {
            rotating = false;
        }
        void View_Panned(object sender, PanEventArgs e)
        {
            panning = false;
            isThresholdExceeded = false;
        }
        void View_Rotating(object sender, RotateEventArgs e)
        {
            rotating = true;

            var now = DateTime.Now;
            // Blend weight is the time since the last rotate event over SmoothMillis, clamped to
            // 0.01 to 1; for example, 22 ms with SmoothMillis 44 gives 0.5.
            var delta = Math.Min(1.0, Math.Max(0.01, (now - previousRotationTime).TotalMilliseconds / SmoothMillis));
            previousRotationTime = now;


            var value = e.DeltaAngle;
            // With three or more stored values, a delta above ten times their average magnitude is
            // replaced by the average; for example, average 1.0 and delta 15 gives 1.0.
            if (previousRotations.Count > 2)
            {
                var av = previousRotations.Average();
                if (av != 0 && Math.Abs(value) > 10 * Math.Abs(av))
                {
                    value = av;
                }
            }

            // Newest value first, capped at ten; the stored value is the filtered one.
            previousRotations.Insert(0, value);
            previousRotations = previousRotations.Take(10).ToList();

            rotation = rotation * (1.0 - delta) + value * delta;
            StartTick(e);
        }
        bool isThresholdExceeded;
        void View_Panning(object sender, PanEventArgs e)
        {
            // TotalDistance is the offset from the gesture start, so this is the straight-line
            // drag length.
            var threshold = e.TotalDistance.Distance(XamarinPoint.Zero);
            if (!isThresholdExceeded && threshold > Threshold(e.NumberOfTouches))
            {
                isThresholdExceeded = true;
                // The baseline is the position at the moment the threshold is crossed, so the
                // first speed sample is zero rather than a jump covering the whole threshold
                // distance.
                prevPanPos = new Double2(e.TotalDistance.X, e.TotalDistance.Y);
            }

            if (isThresholdExceeded)
            {
                panning = true;
                var now = DateTime.Now;
                double timediff = (now - previousPanTime).TotalMilliseconds;
                previousPanTime = now;
                // Skips events in the same millisecond, which would divide by zero.
                if (timediff > 0)
                {
                    var panPos = new Double2(e.TotalDistance.X, e.TotalDistance.Y);
                    // Example: 10 units in 20 ms gives 0.5 per ms; with SmoothMillis 44 the weight
                    // is about 0.45, so speed becomes 0.55 times old plus 0.45 times 0.5.
                    var panSpeed = (panPos - prevPanPos) * (1.0 / timediff);
                    prevPanPos = panPos;
                    var delta = Math.Min(1.0,Math.Max(0.01, timediff / SmoothMillis));
                    speed = speed * (1.0 - delta) + panSpeed * delta;
                    StartTick(e);
                }
            }
        }
        protected void StartTick(BaseGestureEventArgs e)
        {
            center = new Double2(e.Center.X, e.Center.Y);
            // A rising or equal finger count is taken at once; a drop is accepted only after 100
            // ms with no accepted update, so a brief drop while fingers lift is ignored.
            if (numTouches <= e.NumberOfTouches || (DateTime.Now - previousNumTouchesTime).TotalMilliseconds > 100)
            {
                previousNumTouchesTime = DateTime.Now;
                numTouches = e.NumberOfTouches;
            }
            // Only an idle handler starts animating here; later frames depend on the caller
            // repeating Tick.
            if (!animate)
            {
                animate = true;
                previousTick = DateTime.Now;
                Tick();
            }
        }
        // returns true if touch is still animating inertia etc:
        public bool Tick()
        {

            // Disabling stops the motion at the next Tick and reports nothing.
            if (Disabled)
            {
                speed = Double2.Zero;
                rotation = 0;
                animate = false;
            }
            
            if (!animate)
            {
                return false;
            }
            
            var now = DateTime.Now;
            // Clamped so a backwards clock step gives no negative offset.
            double timediff = Math.Max(0, (now - previousTick).TotalMilliseconds);
            previousTick = now;

            
            // Example: speed 0.5 per ms over a 16 ms tick gives an offset of 8 units.
            handler(center, numTouches, speed * timediff, rotation);
            

            if (!panning || (now - previousPanTime).TotalMilliseconds > SmoothMillis)
            {
                speed = Double2.Zero;
            }
            if (!rotating || (now - previousRotationTime).TotalMilliseconds > SmoothMillis)
            {
                rotation = 0;
            }

            // Animation stops once both pan speed and rotation fall below these small limits.
            if (speed.Length() < 0.02 && Math.Abs(rotation) < 0.002)
            {
                animate = false;
            }

            
            return animate;
        }

    }
}
