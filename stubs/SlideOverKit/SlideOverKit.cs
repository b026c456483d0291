// Stand-in for SlideOverKit (not served by any registry here): only the members the app calls. The
// menu is held by its page; nothing slides.
using Xamarin.Forms;

namespace SlideOverKit
{
    public enum MenuOrientation
    {
        BottomToTop
    }

    public class SlideMenuView : ContentView
    {
        public bool IsFullScreen { get; set; }
        public MenuOrientation MenuOrientations { get; set; }
        public Color BackgroundViewColor { get; set; }
    }

    public class MenuContainerPage : ContentPage
    {
        public SlideMenuView SlideMenu { get; set; }
    }
}
