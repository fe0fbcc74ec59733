/*
 * Draws a box shape as a stroked rectangle, mapping its local top-left and bottom-right corners to
 * canvas coordinates through LocalToGlobal. The Shape setter accepts only a box shape and throws
 * for any other type.
 */
using System;
using Android.Graphics;
using Common.Models;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class BoxDrawer : BaseShapeDrawer
    {
        public override BaseShape Shape
        {
            get { return Box; }
            set
            {
                if (value is BoxShape)
                    Box = (BoxShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        BoxShape Box = new BoxShape();

        public BoxDrawer(int distanceThreshold, Color strokeColor, float strokeWidth) : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            // An invalid box draws nothing, so a shape that is only partly made stays hidden.
            if(!Shape.IsValid){ return;}

            var topLeft = LocalToGlobal(new Xamarin.Forms.Point(Box.Left, Box.Top));
            var bottomRight = LocalToGlobal(new Xamarin.Forms.Point(Box.Right, Box.Bottom));

            canvas.DrawRect((float)topLeft.X, (float)topLeft.Y, (float)bottomRight.X, (float)bottomRight.Y, Paint);
        }
    }
}
