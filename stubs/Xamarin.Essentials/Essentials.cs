// Stand-in for the device part of Xamarin.Essentials (its netstandard build throws off-device): only
// the members the app calls. Launcher, Browser and PhoneDialer print what they were asked to open;
// Launcher also keeps it in its Opened list; nothing is opened.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>Addresses asked to open, in order.</summary>
        public static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.OriginalString);

        public static Task OpenAsync(string uri)
        {
            lock (Opened)
                Opened.Add(uri);
            Console.WriteLine($"[Launcher] Open {uri}");
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchOptions options) => OpenAsync(uri.OriginalString, options);

        public static Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            Console.WriteLine($"[Browser] Open {uri}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine($"[PhoneDialer] Open {number}");
    }

    public class BrowserLaunchOptions
    {
        public BrowserLaunchMode LaunchMode { get; set; }
        public BrowserTitleMode TitleMode { get; set; }
        public System.Drawing.Color PreferredToolbarColor { get; set; }
        public System.Drawing.Color PreferredControlColor { get; set; }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public enum BrowserTitleMode
    {
        Show,
        Hide
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
