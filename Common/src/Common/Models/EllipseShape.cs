/*
 * Ellipse described by the bounding rectangle of P1 and P2. TouchDown sets both corners, TouchMove
 * drags P2, and the edge properties normalise the corner order.
 */
using System;
using Xamarin.Forms;
using Common.Controls;

namespace Common.Models
{
    public class EllipseShape : BaseShape
    {
        public Point P1;
        public Point P2;

        public override EditMode ShapeType => EditMode.Circle;
        /// <summary>
        /// Computed from sorted coordinates, so P1 (30,80) and P2 (10,20) give Left 10, Width 20,
        /// Top 20 and Height 60, regardless of drag direction.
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
