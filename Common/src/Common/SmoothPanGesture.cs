/*
 * Turns pan gestures into incremental offsets and carries them on as decaying momentum after the
 * pan ends. Panning passes each movement delta and touch count to the handler while blending a
 * smoothed speed. Panned switches on animation, and the owner must then call Tick repeatedly to
 * apply and decay that speed until it drops below 0.02. A Down event or a new Panning event stops
 * any running animation.
 */
namespace Common
{
    using System;
    using Calbedex.Shared.Geometry2D;
    using MR.Gestures;

    public class SmoothPanGesture
    {
        // Event handler definitions:

        protected Action<Double2, int> handler;

        // Easing parameters
        public double EaseOutScale { get; set; } = 0.92;

        private Double2 previousPos = Double2.Zero;
        private bool animate;
        private Double2 speed;
        private DateTime previousTime = DateTime.MinValue;
        private int numTouches = 1;
        private DateTime previousNumTouchesTime = DateTime.MinValue;

        // Constructors:

        public SmoothPanGesture(Action<Double2, int> PanOffsetHandler, ContentView view = null)
        {
            this.handler = PanOffsetHandler;
            if (view != null)
            {
                view.Panning += this.View_Panning;
                view.Panned += this.View_Panned;
                view.Down += this.View_Down;
            }
        }

        private void View_Down(object sender, DownUpEventArgs e)
        {
            if (this.animate)
            {
                this.previousPos = this.speed = Double2.Zero;
                this.animate = false;
            }
        }

        private void View_Panned(object sender, PanEventArgs e)
        {
            this.View_Panning(sender, e);
            this.animate = true;
            this.Tick();
        }

        protected void View_Panning(object sender, PanEventArgs e)
        {
            if (this.animate)
            {
                this.previousPos = this.speed = Double2.Zero;
                this.animate = false;
            }

            var pos = new Double2(-e.TotalDistance.X, e.TotalDistance.Y);
            var delta = pos - this.previousPos;
            // Milliseconds since the last update, clamped to 1..100. For example, 20 ms gives the
            // new speed a weight of 20% and the old speed 80%.
            var events = Math.Min(100, Math.Max(1, (DateTime.Now - this.previousTime).TotalMilliseconds));
            var deltaSpeed = delta * (1 / events);

            this.speed = (this.speed * (100.0 - events) + deltaSpeed * events) * 0.01;
            // The touch count is lowered only after more than 100 ms since its last update, so
            // fingers lifting one at a time do not make the reported count flicker.
            if (this.numTouches <= e.NumberOfTouches || (DateTime.Now - this.previousNumTouchesTime).TotalMilliseconds > 100)
            {
                this.previousNumTouchesTime = DateTime.Now;
                this.numTouches = e.NumberOfTouches;
            }
            this.previousTime = DateTime.Now;
            this.handler.Invoke(delta, this.numTouches);
            this.previousPos = pos;
        }

        public bool Tick()
        {
            if (!this.animate)
                return false;

            double dt = (DateTime.Now - this.previousTime).TotalMilliseconds;
            this.previousTime = DateTime.Now;

            // Decay depends on elapsed time: over 16 ms the speed is scaled by 0.92, and over 32
            // ms by 0.92² ≈ 0.846.
            this.speed = this.speed * (Math.Pow(this.EaseOutScale, dt / 16.0));
            if (this.speed.Length() < 0.02)
            {
                this.animate = false;
                this.previousPos = this.speed = Double2.Zero;
            }

            // Speed is per millisecond, so multiplying by dt gives the offset for this frame.
            this.handler.Invoke(this.speed * dt, this.numTouches);
            return this.animate;
        }
    }
}
