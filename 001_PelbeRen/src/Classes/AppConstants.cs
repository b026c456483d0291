namespace PelbeRen.Classes
{
    public class AppConstants
    {
        public static string WebApiUri = ""; //change this for your deployment

        /// <summary>
        /// Connection for the notification hub, using the listen shared access policy named in it.
        /// </summary>
        public const string NOTIFICATION_HUB_LISTEN_CONNECTION = "Endpoint=sb://notification-hub.example/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=<SHARED_ACCESS_KEY>";
        public const string NOTIFICATION_HUB_NAME = "<NOTIFICATION_HUB_NAME>";
        }

}
