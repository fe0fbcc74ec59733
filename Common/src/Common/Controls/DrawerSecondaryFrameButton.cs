/*
 * The lighter frame button of a drawer, beside its primary button: white with the brand green
 * image and title.
 */
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	public class DrawerSecondaryFrameButton : FrameButton
	{
		public DrawerSecondaryFrameButton()
		{
			BackgroundColor = Color.White;
			TintColor = CalbedexUtil.CalbedexGreenColor;
			TitleColor = CalbedexUtil.CalbedexGreenColor;
		}
	}
}
