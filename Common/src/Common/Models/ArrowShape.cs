/*
 * Arrow defined by two points. TouchDown puts both ends on the touch point, then each TouchMove
 * moves only P2, so P1 stays as the anchor.
 */
using Xamarin.Forms;
using Common.Controls;
using Common.DependencyServices;

namespace Common.Models
{
    public class ArrowShape : BaseShape
    {
        public Point P1;
        public Point P2;

        public override EditMode ShapeType => EditMode.Arrow;

        /// <summary>
        /// Always returns true, so even a zero-length arrow from a tap counts as valid.
        /// </summary>
        public override bool IsValid { get { return true; } }

        public override void TouchDown(Point point)
        {
            P1 = new Point(point.X, point.Y);
            P2 = new Point(point.X, point.Y);
        }

        public override void TouchMove(Point point)
        {
            // Point is a struct, and P2 is a field rather than a property, which is why its X and
            // Y can be assigned in place.
            P2.X = point.X ;
            P2.Y = point.Y ;
        }
    }
}
