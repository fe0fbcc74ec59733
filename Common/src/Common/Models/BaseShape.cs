/*
 * Abstract base for drawable shapes: subclasses record points on TouchDown and TouchMove, and
 * TouchUp clears AllowDrawing to end the stroke.
 */
using Xamarin.Forms;
using Common.Controls;

namespace Common.Models
{
    public abstract class BaseShape
    {
        public bool AllowDrawing = true;

        public abstract EditMode ShapeType { get; }
        public abstract bool IsValid { get; }

        public abstract void TouchDown(Point point);
        public abstract void TouchMove(Point point);
        public void TouchUp()
        {
            AllowDrawing = false;
        }
    }
}
