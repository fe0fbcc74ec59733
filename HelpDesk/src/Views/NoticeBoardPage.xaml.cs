/*
 * Xamarin.Forms page with no logic of its own beyond its XAML layout.
 */
using FM.PreventiveMaintenance;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace HelpDesk.Views
{
    public partial class NoticeBoardPage : ContentPage
    {
        public NoticeBoardPage()
        {
            // Builds the controls declared in this page's XAML markup.
            InitializeComponent();
        }
    }
}
