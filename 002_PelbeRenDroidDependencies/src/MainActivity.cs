using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace PelbeRen.Droid
{
    /// <summary>
    /// The activity handles rotation and screen-size changes itself, so Android doesn't recreate
    /// it.
    /// </summary>
    [Activity(Label = "PelbeRen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // The installed version, read by the folio and the about page.
            App.version = typeof(MainActivity).Assembly.GetName().Version.ToString(3);
            LoadApplication(new App());
        }
    }
}
