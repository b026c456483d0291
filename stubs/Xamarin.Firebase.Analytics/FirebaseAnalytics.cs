// Stand-in for Firebase Analytics on Android (Xamarin.Firebase.Analytics; not served by any registry
// here): only the members the app's Android side calls. Nothing is kept, sent or printed.
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public void SetAnalyticsCollectionEnabled(bool enabled)
        {
        }

        public void SetUserProperty(string name, string value)
        {
        }

        public void LogEvent(string name, Bundle parameters)
        {
        }

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
        {
        }
    }
}
