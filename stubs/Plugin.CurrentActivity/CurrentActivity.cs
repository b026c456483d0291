// Stand-in for Plugin.CurrentActivity (not served by any registry here): only the members the app's
// Android side calls. The activity on top is whatever the host sets.
using Android.App;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityStandIn Current { get; } = new CurrentActivityStandIn();
    }

    public class CurrentActivityStandIn
    {
        public Activity Activity { get; set; }
    }
}
