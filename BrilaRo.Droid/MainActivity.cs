/*
 * Android launch activity: it initializes Xamarin.Forms and the ZXing scanner, then hosts the
 * shared App.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace BrilaRo.Droid
{
	/// <summary>
	/// Because rotation and size changes are listed here, the activity is not recreated when the
	/// device turns.
	/// </summary>
	[Activity(Label = "BrilaRo", MainLauncher = true, Theme = "@style/Theme.AppCompat.Light.DarkActionBar", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
	public class MainActivity : FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			Xamarin.Forms.Forms.Init(this, bundle);
			ZXing.Net.Mobile.Forms.Android.Platform.Init();
			LoadApplication(new App());
		}
	}
}
