/*
 * Makes a transparent, unpadded FrameButton with a fixed square size for annotation page controls.
 */
using Common.Controls;
using Common.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MR.Gestures;

namespace Common.Views
{
    public class AnnotationPageButton : FrameButton
    {
        public AnnotationPageButton()
        {
            BackgroundColor = Color.Transparent;
            // Width and height share one value, keeping the button square at 45.
            WidthRequest = HeightRequest = 45;
            Padding = 0;
        }
    }
}
