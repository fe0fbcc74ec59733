/*
 * Static geometry helpers used while editing shapes. They detect a quick tap, measure point,
 * vector and point-to-segment distances, and give a line's angle in degrees.
 */
using System;
using Xamarin.Forms;

namespace Common.Models
{
    public class ShapeHelper
    {
        public static bool IsSingleTapGesture(DateTime touchStart)
        {
            // A touch counts as a tap when no more than 220 ms of local clock time has passed
            // since touchStart.
            return (DateTime.Now - touchStart).TotalMilliseconds <= 220;
        }

        /// <summary>
        /// Dot product of AB with BC, not with AC. A positive value means C lies beyond B in the
        /// direction from A to B.
        /// </summary>
        private static double DotProduct(Point pointA, Point pointB, Point pointC)
        {
            var AB = new Point();
            var BC = new Point();
            AB.X = pointB.X - pointA.X;
            AB.Y = pointB.Y - pointA.Y;
            BC.X = pointC.X - pointB.X;
            BC.Y = pointC.Y - pointB.Y;
            return AB.X * BC.X + AB.Y * BC.Y;
        }

        /// <summary>
        /// Z component of AB × AC. Its magnitude is twice the area of triangle ABC, so dividing it
        /// by |AB| gives C's perpendicular distance from the line.
        /// </summary>
        private static double CrossProduct(Point pointA, Point pointB, Point pointC)
        {
            var AB = new Point();
            var AC = new Point();
            AB.X = pointB.X - pointA.X;
            AB.Y = pointB.Y - pointA.Y;
            AC.X = pointC.X - pointA.X;
            AC.Y = pointC.Y - pointA.Y;
            return AB.X * AC.Y - AB.Y * AC.X;
        }


        public static double Distance(Point pointA, Point pointB)
        {
            var d1 = pointA.X - pointB.X;
            var d2 = pointA.Y - pointB.Y;
            return Math.Sqrt(d1 * d1 + d2 * d2);
        }

        public static double VectorLength(double dx, double dy)
        {
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double VectorLength(Point point)
        {
            return VectorLength(point.X, point.Y);
        }

        /// <summary>
        /// Distance from pointC to the segment. For segment (0,0)–(10,0) and C (15,3), dotA =
        /// (10,0)·(5,3) = 50 &gt; 0, so the result is the distance to the end point, about 5.83.
        /// For C (5,3), both dot values are −50, so the result is |30 / 10| = 3.
        /// </summary>
        public static double LineToPointDistance2D(Point linePoint1, Point linePoint2, Point pointC)
        {
            var crossProduct = CrossProduct(linePoint1, linePoint2, pointC);
            var d = Distance(linePoint1, linePoint2);
            var distance = crossProduct / d;
            var dotA = DotProduct(linePoint1, linePoint2, pointC);
            var dotB = DotProduct(linePoint2, linePoint1, pointC);
            if (dotA > 0)
            {
                return Distance(linePoint2, pointC);
            }

            if (dotB > 0)
            {
                return Distance(linePoint1, pointC);
            }


            return Math.Abs(distance);
        }

        /// <summary>
        /// Result is in degrees from −180 to 180. dy is negated because screen Y grows downward, so
        /// P1 (0,0) to P2 (0,−10), which points up on screen, gives atan2(10, 0) = 90.
        /// </summary>
        public static double AngleOfLine(Point P1, Point P2)
        {
            var dx = P2.X - P1.X;
            var dy = P2.Y - P1.Y;
            return (Math.Atan2(-dy, dx) / Math.PI * 180);
        }

    }
}
