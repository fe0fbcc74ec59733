/*
 * Popup page told when the page extensions push and pop it, like ExtendedContentPage; DisposePage
 * disposes the page's view model.
 */
using System;
using Common.ViewModels;
using Rg.Plugins.Popup.Pages;

namespace Common.Controls
{
	public class ExtendedPopupPage : PopupPage
	{
		public event EventHandler Popped;

		public virtual void OnPushed()
		{
		}

		public virtual void OnPopped()
		{
			Popped?.Invoke(this, EventArgs.Empty);
		}

		public virtual void DisposePage()
		{
			(BindingContext as ViewModelBase)?.DisposeViewModel();
		}
	}
}
