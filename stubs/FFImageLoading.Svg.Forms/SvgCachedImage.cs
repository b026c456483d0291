// Stand-in for FFImageLoading.Svg.Forms (not served by any registry here): only the members the app
// calls. SvgCachedImage is a plain Xamarin.Forms Image; nothing is loaded or drawn.
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : Image
    {
    }
}
