// Stand-in for Plugin.Media (not served by any registry here): only the members the app uses, which
// is the MediaFile type of a stored photo property (never set by the app). The app's `using
// Plugin.Media;` line imports nothing it uses.
namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
    }
}
