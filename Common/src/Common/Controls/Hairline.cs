/*
 * A thin grey separator line.
 */
using Xamarin.Forms;

namespace Common.Controls
{
	public class Hairline : BoxView
	{
		public Hairline()
		{
			HeightRequest = 0.5;
			Color = Color.FromHex("#C8C7CC");
		}
	}
}
