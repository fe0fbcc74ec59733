/*
 * The app's navigation page, with the brand green bar. Pages that leave it through back or a pop
 * to the root get the same pop handling as popped modal pages: OnPopped, disposal and a new
 * breadcrumb.
 */
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedNavigationPage : NavigationPage
	{
		public ExtendedNavigationPage(Page root) : base(root)
		{
			BarBackgroundColor = CalbedexUtil.CalbedexGreenColor;
			BarTextColor = Color.White;

			Popped += (s, e) => PageExtensions.OnPagePopped(e.Page);
			PoppedToRoot += (s, e) =>
			{
				foreach (var page in ((PoppedToRootEventArgs)e).PoppedPages)
					PageExtensions.OnPagePopped(page);
			};
		}
	}
}
