// Stand-in for Firebase Analytics on Android (Xamarin.Firebase.Analytics; not served by any registry
// here): only the members the app's Android side calls. While collection is enabled, what it is
// given is kept in memory (FirebaseAnalytics.Events, Screens, UserProperties); nothing is sent or
// printed.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public class FirebaseAnalytics
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();

        /// <summary>Events logged, in order, with the Bundle given (null for none).</summary>
        public static readonly List<KeyValuePair<string, Bundle>> Events = new List<KeyValuePair<string, Bundle>>();

        /// <summary>Screen names set, in order.</summary>
        public static readonly List<string> Screens = new List<string>();

        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();

        public static bool CollectionEnabled { get; private set; } = true;

        public static FirebaseAnalytics GetInstance(Context context) => instance;

        public void SetAnalyticsCollectionEnabled(bool enabled) => CollectionEnabled = enabled;

        public void SetUserProperty(string name, string value)
        {
            if (CollectionEnabled)
                lock (UserProperties)
                    UserProperties[name] = value;
        }

        public void LogEvent(string name, Bundle parameters)
        {
            if (CollectionEnabled)
                lock (Events)
                    Events.Add(new KeyValuePair<string, Bundle>(name, parameters));
        }

        public void SetCurrentScreen(Activity activity, string screenName, string screenClassOverride)
        {
            if (CollectionEnabled)
                lock (Screens)
                    Screens.Add(screenName);
        }
    }
}
