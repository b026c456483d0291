namespace PelbeRen.Interfaces
{
    /// <summary>The platform's analytics: one named event per screen or action.</summary>
    public interface IAnalyticsService
    {
        void LogEvent(string eventName);
    }
}
