/*
 * A menu container page whose constructor attaches a new SlideUpMenuView as SlideMenu.
 */
namespace SlideOverKit.MoreSample
{
    public class SlideUpMenuPage : MenuContainerPage
    {
        public SlideUpMenuPage()
        {
            SlideMenu = new SlideUpMenuView();
        }
    }
}
