/*
 * Draws an ellipse shape as a stroked oval that fills the bounds given by its local left, top,
 * right and bottom edges, after mapping those bounds to canvas coordinates with LocalToGlobal.
 * Assigning any other shape type to Shape throws.
 */
using System;
using Android.Graphics;
using Common.Models;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class EllipseDrawer : BaseShapeDrawer
    {
        public override BaseShape Shape
        {
            get { return Ellipse; }
            set
            {
                if (value is EllipseShape)
                    Ellipse = (EllipseShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        EllipseShape Ellipse = new EllipseShape();

        public EllipseDrawer(int distanceThreshold, Color strokeColor, float strokeWidth) : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            if (!Shape.IsValid) { return; }

            var topLeft = LocalToGlobal(new Xamarin.Forms.Point(Ellipse.Left, Ellipse.Top));
            var bottomRight = LocalToGlobal(new Xamarin.Forms.Point(Ellipse.Right, Ellipse.Bottom));

            // The oval is fitted to the mapped rectangle; e.g. bounds of equal width and height
            // give a circle.
            canvas.DrawOval((float)topLeft.X, (float)topLeft.Y, (float)bottomRight.X, (float)bottomRight.Y, Paint);
		}
	}
}
