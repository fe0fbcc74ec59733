/*
 * Makes a button square by measuring it normally and using the measured height as both sides, so
 * 120x40 becomes 40x40.
 */
using Xamarin.Forms;

namespace HelpDesk.Controls
{
    public class SquareButton : Button
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var measured = base.OnMeasure(widthConstraint, heightConstraint);
            measured.Minimum = new Size(measured.Minimum.Height, measured.Minimum.Height);
            measured.Request = new Size(measured.Request.Height, measured.Request.Height);
            return measured;
        }
    }
}
