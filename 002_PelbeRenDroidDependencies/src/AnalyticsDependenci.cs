/*
 * Sends analytics to Firebase on Android through a service registered with the dependency system.
 * Every bool-returning method reports failure as true and success as false, and any exception is
 * caught and returned as true. The FirebaseAnalytics instance is created on first use by
 * SetFirebaseInstance and then kept in a field. AnalyticsEnable must succeed before user
 * properties, events or screens are sent: those methods do nothing and return false while the
 * enabled flag is false, which it is when the object is constructed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Firebase.Analytics;
using PelbeRen.Interfaces;
using Application = Android.App.Application;

[assembly: Xamarin.Forms.Dependency(typeof(PelbeRen.Droid.Dependencies.AnalyticsDependenci))]
namespace PelbeRen.Droid.Dependencies
{
    public class AnalyticsDependenci : IAnalytics, IAnalyticsService
    {
        /// <summary>The shared code's name for AnalyticsLogEvent(string).</summary>
        public void LogEvent(string eventName) => AnalyticsLogEvent(eventName);

        /// <summary>
        /// Only SendAnalyticsCollection sets this, and only after Firebase has accepted the
        /// setting, so a failed enable or disable leaves the previous value in place.
        /// </summary>
        private bool analyticsEnabled;
        private FirebaseAnalytics myFirebaseAnalytics;

        public bool AnalyticsSetup()
        {
            return false;
        }

        public bool AnalyticsDisable()
        {
            bool res = SendAnalyticsCollection(false);
            return res;
        }

        public bool AnalyticsEnable()
        {
            bool res = SendAnalyticsCollection(true);
            return res;
        }

        public bool AnalyticsSetId(string Id)
        {
            return false;
        }

        /// <summary>
        /// Returns true if GetInstance throws, leaving the field null; each caller checks this
        /// result before it touches the field.
        /// </summary>
        private bool SetFirebaseInstance()
        {
            try
            {
                Android.Content.Context context = Application.Context;
                myFirebaseAnalytics = FirebaseAnalytics.GetInstance(context);
            }
            catch (Exception e)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Switches Firebase collection on or off and mirrors the choice in analyticsEnabled. For
        /// example, AnalyticsDisable passes false, so later AnalyticsLogEvent calls return false
        /// without sending anything.
        /// </summary>
        private bool SendAnalyticsCollection(bool send)
        {
            try
            {
                // The instance is created lazily here, so enabling is the usual first point where
                // Firebase is reached.
                if (myFirebaseAnalytics == null)
                {
                    var res = SetFirebaseInstance();
                    if (res == true)
                    {
                        return res;
                    }
                }

                myFirebaseAnalytics.SetAnalyticsCollectionEnabled(send);
                analyticsEnabled = send;
            }
            catch (Exception e)
            {
                return true;
            }

            return false;
        }

        public bool AnalyticsSetUserProp(string prop, string value)
        {
            try
            {
                // When analytics are disabled, the method skips to return false, which callers
                // cannot tell apart from a successful send.
                if (analyticsEnabled)
                {
                    if (myFirebaseAnalytics == null)
                    {
                        var res = SetFirebaseInstance();
                        if (res == true)
                        {
                            return res;
                        }
                    }

                    myFirebaseAnalytics.SetUserProperty(prop, value);
                }
            }
            catch (Exception e)
            {
                return true;
            }

            return false;
        }

        public bool AnalyticsLogEvent(string eventName, IDictionary<string, string> keyValues)
        {
            try
            {
                if (analyticsEnabled)
                {
                    if (myFirebaseAnalytics == null)
                    {
                        var res = SetFirebaseInstance();
                        if (res == true)
                        {
                            return res;
                        }
                    }

                    // Each dictionary pair becomes a string parameter in the bundle; a null
                    // dictionary throws in the loop and is reported as true.
                    Bundle jparam = new Bundle();
                    foreach (KeyValuePair<string, string> pair in keyValues)
                    {
                        jparam.PutString(pair.Key, pair.Value);
                    }
                    myFirebaseAnalytics.LogEvent(eventName, jparam);
                }
            }
            catch (Exception e)
            {
                return true;
            }

            return false;
        }

        public bool AnalyticsLogEvent(string eventName)
        {
            try
            {
                if (analyticsEnabled)
                {
                    if (myFirebaseAnalytics == null)
                    {
                        var res = SetFirebaseInstance();
                        if (res == true)
                        {
                            return res;
                        }
                    }

                    // Passing null sends the event with no parameters attached.
                    myFirebaseAnalytics.LogEvent(eventName, null);
                }
            }
            catch (Exception e)
            {
                return true;
            }

            return false;
        }

        public bool AnalyticsSendCurrentScreen(string screenName)
        {
            try
            {
                if (analyticsEnabled)
                {
                    if (myFirebaseAnalytics == null)
                    {
                        var res = SetFirebaseInstance();
                        if (res == true)
                        {
                            return res;
                        }
                    }

                    // The screen name is attached to whichever activity the CurrentActivity plugin
                    // reports as current at the moment of the call.
                    Activity currentActivity = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;
                    myFirebaseAnalytics.SetCurrentScreen(currentActivity, screenName, null);
                }
            }
            catch (Exception e)
            {
                return true;
            }

            return false;
        }
    }
}
