/*
 * Content page told when the page extensions push and pop it. A pop raises Popped, for detaching
 * handlers when the page is cancelled or left with back; DisposePage then disposes the page's view
 * model. Subclasses override DisposePage to release more and call the base.
 */
using System;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls
{
	public class ExtendedContentPage : ContentPage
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
