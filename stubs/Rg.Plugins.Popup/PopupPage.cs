// Stand-in for the Rg.Plugins.Popup package: a page shown above the current page, closed by a click on its background.
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
	public class PopupPage : ContentPage
	{
		public bool CloseWhenBackgroundIsClicked { get; set; } = true;

		protected virtual bool OnBackgroundClicked()
		{
			return CloseWhenBackgroundIsClicked;
		}

		// What the device calls when the area around the popup is clicked.
		public void SendBackgroundClick()
		{
			if (OnBackgroundClicked() && PopupNavigation.Instance.PopupStack.LastOrDefault() == this)
				PopupNavigation.Instance.PopAsync();
		}
	}
}
