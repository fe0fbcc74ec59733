/*
 * Rectangle spanned by two corner points. TouchDown fixes P1 and TouchMove drags P2, and the edge
 * properties sort the corners so the box works in any drag direction.
 */
using System;
using Xamarin.Forms;
using Common.Controls;

namespace Common.Models
{
    public class BoxShape : BaseShape
    {
        public Point P1;
        public Point P2;

        public override EditMode ShapeType => EditMode.Box;
        /// <summary>
        /// Min and max make the size positive whichever way the user drags. For example, P1 (50,20)
        /// and P2 (10,40) give Left 10, Right 50, Width 40, Top 20, Bottom 40 and Height 20.
        /// </summary>
        public double Width => Math.Max(P1.X, P2.X) - Math.Min(P1.X, P2.X);
        public double Height => Math.Max(P1.Y, P2.Y) - Math.Min(P1.Y, P2.Y);
        public double Left => Math.Min(P1.X, P2.X);
        public double Right => Math.Max(P1.X, P2.X);
        public double Top => Math.Min(P1.Y, P2.Y);
        public double Bottom => Math.Max(P1.Y, P2.Y);

        public override bool IsValid { get { return true; } }

        public override void TouchDown(Point point)
        {
            P1 = new Point(point.X, point.Y);
            P2 = new Point(point.X, point.Y);
        }

        public override void TouchMove(Point point)
        {
            P2.X = point.X;
            P2.Y = point.Y;
        }
    }
}
