/*
 * Analytics calls that the shared code makes through a platform implementation: setup, switching
 * collection off and on, tagging the user by id and properties, and logging events and screen
 * views.
 */
using System.Collections.Generic;

namespace PelbeRen.Interfaces
{
    /// <summary>The platform's analytics client; each method returns true on failure.</summary>
    public interface IAnalytics
    {
        bool AnalyticsSetup();
        bool AnalyticsDisable();
        bool AnalyticsEnable();
        bool AnalyticsSetId(string Id);
        bool AnalyticsSetUserProp(string name, string value);
        bool AnalyticsLogEvent(string eventName, IDictionary<string, string> parameters);
        bool AnalyticsLogEvent(string eventName);
        bool AnalyticsSendCurrentScreen(string screenName);
    }
}
