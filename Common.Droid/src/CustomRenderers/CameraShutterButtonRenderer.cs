/*
 * Renders CameraShutterButton as a clickable native layout and forwards each tap to the element's
 * Command, reading it through a cast to Xamarin.Forms.Button.
 */
using System;
using Common.Controls;
using Xamarin.Forms.Platform.Android;

namespace Common.Droid.CustomRenderers
{
    public class CameraShutterButtonRenderer : ViewRenderer<CameraShutterButton, CameraShutterButton_Android>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<CameraShutterButton> e)
        {
            base.OnElementChanged(e);

            // A new native control is built on every element change and replaces the previous one.
            CameraShutterButton_Android nativeControl =
                new CameraShutterButton_Android(Context);

            SetNativeControl(nativeControl);

            if (e.OldElement != null)
            {
                Control.Click -= Control_Clicked;
            }

            if (e.NewElement != null)
            {
                Control.Click += Control_Clicked;
            }
        }

        private void Control_Clicked(object sender, EventArgs e)
        {
            var command = ((Xamarin.Forms.Button)this.Element).Command;

            // Execute receives null rather than any command parameter.
            if (command != null)
                command.Execute(null);
        }
    }
}
