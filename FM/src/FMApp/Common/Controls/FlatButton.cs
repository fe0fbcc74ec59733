/*
 * Styles a Button by platform when it is created: on iOS large, centered text; on Android white
 * text on green filling the width; elsewhere the plain Button defaults.
 */
using Common.Utilities;
using Xamarin.Forms;

namespace FMApp.Common.Controls
{

    public class FlatButton : Button
    {
        public FlatButton()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button));
                HorizontalOptions = LayoutOptions.Center;
            }

            else if (Device.RuntimePlatform == Device.Android)
            {
                BackgroundColor = CalbedexUtil.CalbedexGreenColor;
                HorizontalOptions = LayoutOptions.FillAndExpand;
                TextColor = Color.White;
            }
        }
    }
}
