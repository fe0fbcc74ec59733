/*
 * Xamarin.Forms page whose constructor only builds the controls declared in its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HelpDesk.Views
{
    public partial class MasterDataPage : ContentPage
    {
        public MasterDataPage()
        {
            InitializeComponent();
        }
	}
}
