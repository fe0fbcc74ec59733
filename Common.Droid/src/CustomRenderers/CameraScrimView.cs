/*
 * Custom view that paints two solid black bands over a camera area along its longer axis. A tall
 * view gets bands at the top and bottom, and a wide or square view gets bands at the left and
 * right, each ScrimSize pixels thick. Setting ScrimSize redraws the view.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;


namespace Common.Droid.CustomRenderers
{
    public class CameraScrimView : View
    {
        private Paint paint;
        private int scrimSize;

        public int ScrimSize
        {
            get
            {
                return scrimSize;
            }
            set
            {
                scrimSize = value;
                // Invalidate schedules OnDraw, so the new band size shows without waiting for
                // another layout pass.
                Invalidate();
            }
        }

        public CameraScrimView(Context context) : base(context)
        {
            paint = new Paint();
            paint.AntiAlias = true;
            paint.Dither = true;
            paint.Color = Color.Black;
            paint.SetStyle(Paint.Style.Fill);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            // Dim left and right if wide, top and bottom if tall.
            if (Height > Width)
            {
                // Example: a 1080x1920 view with ScrimSize 200 gets bands over rows 0 to 200 and
                // 1720 to 1920.
                canvas.DrawRect(0, 0, Width, ScrimSize, paint);
                canvas.DrawRect(0, Height - scrimSize, Width, Height, paint);
            }
            else
            {
                // A square view falls into this branch because Height is not greater than Width.
                canvas.DrawRect(0, 0, ScrimSize, Height, paint);
                canvas.DrawRect(Width - ScrimSize, 0, Width, Height, paint);
            }
        }
    }
}
