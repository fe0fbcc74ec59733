/*
 * Button preset with the label "Take" and a camera shutter image file.
 */
using Xamarin.Forms;

namespace Common.Controls
{
    public class CameraShutterButton : Button
    {
        public CameraShutterButton()
        {
            this.Text = "Take";
            this.Image = (FileImageSource)ImageSource.FromFile("Camera_shutter.png");
        }
    }
}
