/*
 * Native shutter button that inflates the camera_shutter_button layout into itself and shows the
 * TakePhotoButton drawable in its icon. The whole layout is made clickable so the renderer's Click
 * handler fires.
 */
using Android.Widget;
using Android.Content;
using Android.Util;

namespace Common.Droid.CustomRenderers
{
    public class CameraShutterButton_Android : RelativeLayout
    {
        private ImageView ivIcon;

        public CameraShutterButton_Android(Context context) : base(context)
        {
            Inflate(Context, Resource.Layout.camera_shutter_button, this);

            ivIcon = FindViewById<ImageView>(Resource.Id.ivIcon);
            ivIcon.SetImageResource(Resource.Drawable.TakePhotoButton);

            this.Clickable = true;
        }
    }
}
