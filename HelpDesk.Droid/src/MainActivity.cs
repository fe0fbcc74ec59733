/*
 * The app's start: Android launches this activity, which sets up Xamarin.Forms and the common
 * Android layer and loads the help-desk application.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Common.Droid.Controls;
using Common.Droid.Utils;

namespace HelpDesk.Droid
{
	[Activity(Label = "HelpDesk", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : ExtentedFormsAppCompatActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			ToolbarResource = Common.Droid.Resource.Layout.Toolbar;

			base.OnCreate(bundle);

			Xamarin.Forms.Forms.Init(this, bundle);
			CommonUtils.CommonInit(this, bundle);
			LoadApplication(new App());
		}
	}
}
