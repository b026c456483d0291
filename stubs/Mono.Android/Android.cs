// Stand-in for Mono.Android (Android.App, Android.Content, Android.OS; not served by any registry
// here): only the members the app's Android side uses. There is no Android: an Activity is a plain
// object that the launcher stand-in starts through PerformCreate.
using System;

namespace Android.Content
{
    public class Context
    {
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }
}

namespace Android.OS
{
    public class Bundle
    {
        public void PutString(string key, string value)
        {
        }
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;

    public class Application : Context
    {
        /// <summary>The application's context.</summary>
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>What Android does to start the activity: the launcher stand-in calls it.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }
}
