/*
 * Builds the contact info page from its XAML and makes a new ContactInfoViewModel the source for
 * its data bindings.
 */
using HelpDesk.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HelpDesk.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ContactInfoPage : ContentPage
  {
    #region Fields

    ContactInfoViewModel viewModel;

    #endregion

    #region Constructors

    public ContactInfoPage()
    {
      InitializeComponent();

      viewModel = new ContactInfoViewModel();
      // Bindings declared in the XAML resolve against this view model, which the field also keeps
      // for typed access.
      BindingContext = viewModel;
    }
    #endregion
  }
}
