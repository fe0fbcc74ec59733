/*
 * Shows a page for editing a block of text under a given title; the page builds its own view
 * model, binds to it, and passes the view model's save event on to page subscribers with the page
 * as sender.
 */
using System;
using Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditMultiLinePage : ContentPage
    {
        EditMultiLineViewModel ViewModel;

        public event EventHandler<string> TextSaved;

        public EditMultiLinePage(string text, string title)
        {
            ViewModel = new EditMultiLineViewModel();
            BindingContext = ViewModel;
            ViewModel.PageTitle = title;
            ViewModel.Text = text;
            ViewModel.TextSaved += TextSavedHandler;

            // SaveButton and DescriptionEditor are only set after this call, so the icon change
            // has to come after it.
            InitializeComponent();
            if (Device.RuntimePlatform == Device.iOS)
				SaveButton.Icon = null;
		}

        void TextSavedHandler(object sender, string text)
        {
            TextSaved(this, text);
        }
       
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs each time the page appears, so the editor gets focus again on every return to
            // the page.
            DescriptionEditor.Focus();
        }
    }
}
