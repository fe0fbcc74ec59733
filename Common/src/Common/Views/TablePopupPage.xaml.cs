/*
 * Provides a base for popup pages that show a form: subclasses build the sections in GetListItems,
 * and the form is refilled on the main thread each time the binding context changes. Toolbar
 * helpers add either a close button, which pops the modal and raises Closed, or an accept button
 * that calls the overridable AcceptHandler, plus a close button on iOS. Header and footer
 * templates bind to the page's binding context unless another object is given.
 */
using System.Collections.Generic;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MR.Gestures;
using Common.Controls;
using Common.Controls.Form;
using Common.Converters;
using Common.Extensions;
using Common.Utilities;

namespace Common.Views
{
  public abstract partial class TablePopupPage : Rg.Plugins.Popup.Pages.PopupPage
  {
    public event EventHandler Closed;
    protected ToolbarItem AcceptButton;

    protected FormView Table
    {
      get { return MyFormView; }
    }

    protected PageStatusIndicator PageStatusIndicator
    {
      get { return StatusIndicator; }
    }

    protected TablePopupPage()
    {
      InitializeComponent();
    }

    protected abstract List<FormSection> GetListItems();

    protected void SetListItems()
    {
      // GetListItems runs inside the queued action, so subclasses build their sections on the main
      // thread.
      Device.BeginInvokeOnMainThread(() => { MyFormView.Items = GetListItems(); });
    }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      SetListItems();
    }

    protected virtual void AcceptHandler()
    {
    }

    protected MR.Gestures.StackLayout MainStackLayout => MyStackLayout;

    protected bool EnablePullToRefresh
    {
      set
      {
        MyPullToRefreshLayout.IsPullToRefreshEnabled = value;
        // Enabling removes the IsVisible binding from the stack layout so it no longer drives
        // visibility, and setting false does not restore it.
        if (value)
          MyStackLayout.RemoveBinding(VisualElement.IsVisibleProperty);
      }
    }

    protected void AddCloseButton(string label = "OK", bool accept = true)
    {
      AcceptButton = new ToolbarItem
      {
        Text = L.T(label),
        Priority = accept ? 1 : 0,
        Order = ToolbarItemOrder.Primary,
        Command = new ClickCommand(CloseModal),
      };
      // A non-accept button gets priority 0 and is shown as a left bar button.
      if (!accept)
        AcceptButton.SetIsLeftBarButton(true);

      ToolbarItems.Add(AcceptButton);
    }

    protected void AddOKCancelButtons(string acceptLabel = null)
    {
      acceptLabel = acceptLabel ?? L.T("OK");
      // Only iOS gets a close button here. The accept command does not close the page unless
      // AcceptHandler does.
      if (Device.RuntimePlatform == Device.iOS)
      {
        var closeButton = ToolbarExtensions.CreateCloseButton(new ClickCommand(CloseModal), true);
        ToolbarItems.Add(closeButton);
      }

      AcceptButton = new ToolbarItem
      {
        Text = L.T(acceptLabel),
        Priority = 1,
        Order = ToolbarItemOrder.Primary,
        Command = new ClickCommand(AcceptHandler),
      };
      ToolbarItems.Add(AcceptButton);
    }

    protected string TableFooterText
    {
      set
      {
        Device.BeginInvokeOnMainThread(() => { FooterLabel.Text = value; });
      }
    }

    void CloseModal()
    {
      // The pop is not awaited, so Closed is raised as soon as the pop starts.
      Navigation.PopModalAsyncFixed(true);
      Closed?.Invoke(this, EventArgs.Empty);
    }

    public void SetHeaderTemplate(DataTemplate template, object bindingContext = null)
    {
      // Without an argument, this takes the page's binding context at call time, and later changes
      // to it are not picked up.
      Table.Header = bindingContext ?? BindingContext;
      Table.HeaderTemplate = template;
    }

    public void SetFooterTemplate(DataTemplate template, object bindingContext = null)
    {
      Table.Footer = bindingContext ?? BindingContext;
      Table.FooterTemplate = template;
    }
  }
}
