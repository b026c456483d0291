// Stand-in for Plugin.FirebaseAnalytics (not served by any registry here): only the members the app
// calls. Screens and events are kept in memory (CrossFirebaseAnalytics.Screens/Events); nothing is
// sent or printed.
using System.Collections.Generic;

namespace Plugin.FirebaseAnalytics
{
    public static class CrossFirebaseAnalytics
    {
        public static FirebaseAnalyticsStandIn Current { get; } = new FirebaseAnalyticsStandIn();

        /// <summary>Screen names given to SetCurrentScreen, in order.</summary>
        public static readonly List<string> Screens = new List<string>();

        /// <summary>Events given to LogEvent, in order.</summary>
        public static readonly List<LoggedEvent> Events = new List<LoggedEvent>();
    }

    public class FirebaseAnalyticsStandIn
    {
        public void SetCurrentScreen(string screenName, string screenClass)
        {
            lock (CrossFirebaseAnalytics.Screens)
                CrossFirebaseAnalytics.Screens.Add(screenName);
        }

        public void LogEvent(string eventName, IDictionary<string, object> parameters)
        {
            lock (CrossFirebaseAnalytics.Events)
                CrossFirebaseAnalytics.Events.Add(new LoggedEvent(eventName, parameters));
        }
    }

    public class LoggedEvent
    {
        public LoggedEvent(string name, IDictionary<string, object> parameters)
        {
            Name = name;
            Parameters = parameters;
        }

        public string Name { get; }
        public IDictionary<string, object> Parameters { get; }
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
