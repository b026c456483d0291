// Temporary build stand-in for the static members of PelbeRen.App (src/App.xaml.cs) that the
// files already in the build read, while App.xaml.cs itself is on the not-yet-built list (it
// needs the pages). It goes, with the list, once App.xaml.cs is in the build.
namespace PelbeRen
{
    public partial class App : Xamarin.Forms.Application
    {
        public static string version = "";
        public static double CurrentLocationLat = 0.0;
        public static double CurrentLocationLong = 0.0;
    }
}
