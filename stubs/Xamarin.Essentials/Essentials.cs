// Stand-in for the device part of Xamarin.Essentials (its netstandard build throws off-device): only
// the members the app calls. Launcher, Browser and PhoneDialer print what they were asked to open
// and keep it in their Opened lists; nothing is opened.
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
            Record.Add(Opened, "Launcher", uri);
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        /// <summary>Addresses asked to open, in order.</summary>
        public static readonly List<string> Opened = new List<string>();

        public static Task OpenAsync(Uri uri, BrowserLaunchOptions options) => OpenAsync(uri.OriginalString, options);

        public static Task OpenAsync(string uri, BrowserLaunchOptions options)
        {
            Record.Add(Opened, "Browser", uri);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>Numbers asked to dial, in order.</summary>
        public static readonly List<string> Opened = new List<string>();

        public static void Open(string number) => Record.Add(Opened, "PhoneDialer", number);
    }

    static class Record
    {
        public static void Add(List<string> list, string who, string what)
        {
            lock (list)
                list.Add(what);
            Console.WriteLine($"[{who}] Open {what}");
        }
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
