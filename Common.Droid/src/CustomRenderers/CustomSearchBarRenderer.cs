using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Support.V7.Widget;
using Android.OS;

namespace Common.Droid.CustomRenderers
{
    public class CustomSearchBarRenderer : SearchBarRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.SearchBar> e)
        {
            base.OnElementChanged(e);

            // In Android version 7.0 (NOUGAT) the search bar is to high if the HeighRequest of the
            // search bar is not set explicitly.
            if (e.NewElement != null && Android.OS.Build.VERSION.SdkInt == BuildVersionCodes.N)
                e.NewElement.HeightRequest = 48;
        }
    }
}
