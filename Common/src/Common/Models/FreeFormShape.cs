/*
 * Pencil stroke stored as an ordered list of touch points, started by TouchDown and extended by
 * each TouchMove.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Common.Controls;

namespace Common.Models
{
    public class FreeFormShape : BaseShape
    {
        public List<Point> Points = new List<Point>();

        public override EditMode ShapeType => EditMode.Pencil;
        /// <summary>
        /// At least two points are needed to draw one segment, so a plain tap is not valid.
        /// </summary>
        public override bool IsValid => Points.Count >= 2;

        public override void TouchDown(Point point)
        {
            // Assigns a new list instead of clearing the old one, so any list handed out before is
            // left untouched.
            Points = new List<Point>
            {
                new Point(point.X, point.Y)
            };
        }

        public override void TouchMove(Point point)
        {
            Points.Add(new Point(point.X, point.Y));
        }
    }
}
