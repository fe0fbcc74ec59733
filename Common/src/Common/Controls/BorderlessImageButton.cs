using Xamarin.Forms;

namespace Common.Controls
{
    /// <summary>
    /// Usage is to instantiate the object, then set the Text and Image properties
    /// </summary>
    public class BorderlessImageButton : Button
    {
        public BorderlessImageButton()
        {

        }
    }
}
