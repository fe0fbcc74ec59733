// Stand-in for the Rg.Plugins.Popup package: the stack of open popup pages, the top one shown.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
	public interface IPopupNavigation
	{
		IReadOnlyList<PopupPage> PopupStack { get; }
		Task PushAsync(PopupPage page, bool animate = true);
		Task PopAsync(bool animate = true);
		Task PopAllAsync(bool animate = true);
	}
}

namespace Rg.Plugins.Popup.Services
{
	public static class PopupNavigation
	{
		public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

		public static Task PopAllAsync(bool animate = true)
		{
			return Instance.PopAllAsync(animate);
		}

		private class PopupStackNavigation : IPopupNavigation
		{
			private readonly List<PopupPage> stack = new List<PopupPage>();

			public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

			/// <summary>
			/// animate is ignored here: the page shows at once and the task is already complete,
			/// where the package waits for the popup's animation.
			/// </summary>
			public Task PushAsync(PopupPage page, bool animate = true)
			{
				page.Parent = Application.Current;
				stack.Add(page);
				page.SendAppearing();
				return Task.CompletedTask;
			}

			public Task PopAsync(bool animate = true)
			{
				if (stack.Count == 0)
					throw new InvalidOperationException("No page in the popup stack.");
				Remove(stack[stack.Count - 1]);
				return Task.CompletedTask;
			}

			public Task PopAllAsync(bool animate = true)
			{
				while (stack.Count > 0)
					Remove(stack[stack.Count - 1]);
				return Task.CompletedTask;
			}

			private void Remove(PopupPage page)
			{
				stack.Remove(page);
				page.SendDisappearing();
				page.Parent = null;
			}
		}
	}
}

namespace Rg.Plugins.Popup.Extensions
{
	public static class NavigationExtension
	{
		public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
		{
			return Services.PopupNavigation.Instance.PushAsync(page, animate);
		}

		public static Task PopPopupAsync(this INavigation sender, bool animate = true)
		{
			return Services.PopupNavigation.Instance.PopAsync(animate);
		}

		public static Task PopAllPopupAsync(this INavigation sender, bool animate = true)
		{
			return Services.PopupNavigation.Instance.PopAllAsync(animate);
		}
	}
}
