// Stand-in for Plugin.FirebaseAnalytics (not served by any registry here): only the members the app
// calls. Nothing is kept, sent or printed.
using System.Collections.Generic;

namespace Plugin.FirebaseAnalytics
{
    public static class CrossFirebaseAnalytics
    {
        public static FirebaseAnalyticsStandIn Current { get; } = new FirebaseAnalyticsStandIn();
    }

    public class FirebaseAnalyticsStandIn
    {
        public void SetCurrentScreen(string screenName, string screenClass)
        {
        }

        public void LogEvent(string eventName, IDictionary<string, object> parameters)
        {
        }
    }

    public static class EventName
    {
        public const string SelectContent = "select_content";
    }

    public static class ParameterName
    {
        public const string ItemId = "item_id";
        public const string ItemName = "item_name";
    }
}
