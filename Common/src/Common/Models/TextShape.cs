/*
 * Text label placed at Center. Both TouchDown and TouchMove move Center, so dragging relocates the
 * label instead of sizing it.
 */
using Xamarin.Forms;


namespace Common.Models
{
    public class TextShape : BaseShape
    {
        public Point Center;
        public string Text = string.Empty;

        public override Controls.EditMode ShapeType => Controls.EditMode.Text;
        /// <summary>
        /// Requires text other than whitespace, so a shape made with the parameterless constructor
        /// stays invalid until Text is set.
        /// </summary>
        public override bool IsValid => !string.IsNullOrWhiteSpace(Text);

        public TextShape()
        {
            
        }

        public TextShape(double x, double y, string text)
        {
            Center = new Point(x, y);
            Text = text;
        }

        /// <summary>
        /// Delegates to the coordinate constructor so both overloads build Center the same way.
        /// </summary>
        public TextShape(Point center, string text) : this(center.X, center.Y, text) {}

        public override void TouchDown(Point point)
        {
            Center = new Point(point.X, point.Y);
        }

        public override void TouchMove(Point point)
        {
            Center = new Point(point.X, point.Y);
        }
    }


}
