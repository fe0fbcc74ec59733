/*
 * Draws a free-hand stroke by mapping each recorded local point to canvas coordinates and joining
 * the points with quadratic curves into a single path. Only a free-form shape can be assigned to
 * Shape.
 */
using System;
using Android.Graphics;
using Common.Models;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class FreeFormDrawer : BaseShapeDrawer
    {
        public override BaseShape Shape
        {
            get { return FreeForm; }
            set
            {
                if (value is FreeFormShape)
                    FreeForm = (FreeFormShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        private readonly Path activePath = new Path();

        FreeFormShape FreeForm = new FreeFormShape();

        public FreeFormDrawer(int distanceThreshold, Color strokeColor, float strokeWidth) : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            if(!Shape.IsValid){ return;}

            // The path is rebuilt from scratch on every draw, so points added since the last frame
            // appear.
            activePath.Reset();
            float x1, y1;
            var firstPoint = LocalToGlobal(FreeForm.Points[0]);
            x1 = (float)firstPoint.X;
            y1 = (float)firstPoint.Y;
            activePath.MoveTo(x1, y1);

            foreach (Xamarin.Forms.Point point in FreeForm.Points)
            {
                var mappedPoint = LocalToGlobal(point);
                float x = (float)mappedPoint.X;
                float y = (float)mappedPoint.Y;
                // The previous point is the control point and the midpoint to the current point is
                // the end, which rounds off corners; e.g. previous (0,0) and current (10,0) add a
                // curve ending at (5,0). On the first pass both are the first point, so that curve
                // has zero length.
                activePath.QuadTo(x1, y1, (x + x1) / 2, (y + y1) / 2);
                x1 = x;
                y1 = y;
            }

            canvas.DrawPath(activePath, Paint);
        }
    }
}
