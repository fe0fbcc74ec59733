/*
 * Draws an arrow shape on an Android canvas: a line from the shape's first point to its second,
 * then two short head strokes that fan back from the second point. Points are stored in local
 * coordinates and mapped with LocalToGlobal, so that delegate must be set before OnDraw runs. Each
 * head stroke is as long as the distance threshold, because the length factor is 1.
 */
using System;
using Android.Graphics;
using Common.Models;

namespace Common.Droid.Controls.EditableImageDrawers
{
    public class ArrowDrawer : BaseShapeDrawer
    {
        /// <summary>
        /// Each head stroke opens this many degrees to one side of the reversed line direction.
        /// </summary>
        private const double ANGLE_OF_ARROW_HEAD = 30;
        private const double ARROW_HEAD_LENGTH = 1;

        public override BaseShape Shape
        {
            get { return Arrow; }
            set
            {
                // Any shape that is not an arrow is rejected, so Arrow always holds the type
                // OnDraw reads.
                if (value is ArrowShape)
                    Arrow = (ArrowShape)value;
                else
                    throw new ArgumentException("Shape of wrong type");
            }
        }

        ArrowShape Arrow = new ArrowShape();

        /// <summary>
        /// One path is reused by every drawLine call and reset each time, so the shaft and both
        /// head strokes share it.
        /// </summary>
        private readonly Path activePath = new Path();

        public ArrowDrawer(int distanceThreshold, Color strokeColor, float strokeWidth) : base(distanceThreshold, strokeColor, strokeWidth)
        {
        }

        public override void OnDraw(Canvas canvas)
        {
            if (!Arrow.IsValid) { return; }

            var firstPoint = LocalToGlobal(Arrow.P1);
            var secondPoint = LocalToGlobal(Arrow.P2);
            drawLine(canvas, Paint, firstPoint, secondPoint);

            var arrowHeadAngle = ShapeHelper.AngleOfLine(firstPoint, secondPoint);
            // Adding 180 points the head back toward the first point; e.g. a line at 0 degrees
            // gives head strokes at 210 and 150 degrees, both trailing behind the tip.
            var angle1 = arrowHeadAngle + ANGLE_OF_ARROW_HEAD + 180;
            var arrowHead1 = new Xamarin.Forms.Point(
                (float)(secondPoint.X + ARROW_HEAD_LENGTH * DistanceThreshold * cosD(angle1)),
                (float)(secondPoint.Y - ARROW_HEAD_LENGTH * DistanceThreshold * sinD(angle1)));
            var arrowHead2 = new Xamarin.Forms.Point(
                (float)(secondPoint.X + ARROW_HEAD_LENGTH * DistanceThreshold * cosD(arrowHeadAngle - ANGLE_OF_ARROW_HEAD + 180)),
                (float)(secondPoint.Y - ARROW_HEAD_LENGTH * DistanceThreshold * sinD(arrowHeadAngle - ANGLE_OF_ARROW_HEAD + 180)));

            drawLine(canvas, Paint, secondPoint, arrowHead1);
            drawLine(canvas, Paint, secondPoint, arrowHead2);
        }

        /// <summary>
        /// Converts degrees to radians for Math.Cos, since the arrow angles are kept in degrees.
        /// </summary>
        private double cosD(double angle)
        {
            return Math.Cos(angle * Math.PI / 180);
        }

        private double sinD(double angle)
        {
            return Math.Sin(angle * Math.PI / 180);
        }

        private void drawLine(Canvas canvas, Paint paint, Xamarin.Forms.Point firstPoint, Xamarin.Forms.Point secondPoint)
        {
            activePath.Reset();
            activePath.MoveTo((float)firstPoint.X, (float)firstPoint.Y);
            activePath.LineTo((float)secondPoint.X, (float)secondPoint.Y);
            canvas.DrawPath(activePath, paint);
        }
	}
}
