using System;

namespace PelbeRen.Classes
{
    public class AppConstants
    {
        public static string WebApiUri = Environment.GetEnvironmentVariable("PELBEREN_SERVICIOS") ?? ""; //change this for your deployment

        /// <summary>
        /// The URL as written; with WebApiUri set, the same request sent to that base with the
        /// original host as the first path segment.
        /// </summary>
        public static string Url(string url)
        {
            int host = url.IndexOf("://");
            return WebApiUri == "" || host < 0 ? url : WebApiUri.TrimEnd('/') + "/" + url.Substring(host + 3);
        }

        /// <summary>
        /// Connection for the notification hub, using the listen shared access policy named in it.
        /// </summary>
        public const string NOTIFICATION_HUB_LISTEN_CONNECTION = "Endpoint=sb://notification-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";
        public const string NOTIFICATION_HUB_NAME = "<NOTIFICATION_HUB_NAME>";
        }

}
