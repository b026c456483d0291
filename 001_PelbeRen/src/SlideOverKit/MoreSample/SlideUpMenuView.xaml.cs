using PelbeRen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SlideOverKit.MoreSample
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SlideUpMenuView : SlideMenuView
    {
        public SlideUpMenuView()
        {
            InitializeComponent();

            // Base height is 350; on iOS it grows to 400 to leave room for the home indicator
            // area.
            this.HeightRequest = 350;
            this.IsFullScreen = true; // in full screen, user could not click HeaderView region to close the menu
            this.MenuOrientations = MenuOrientation.BottomToTop; // slide from bottom to top.
            this.BackgroundColor = Color.White;
            this.BackgroundViewColor = Color.Transparent;
            if (Device.OS == TargetPlatform.iOS)
            {
                //Altura para iPhones con poton
                this.HeightRequest += (double)50;
            }

            // Set last, once the size and look of the view are configured.
            this.BindingContext = new SlideMenuViewModel(base.Navigation);
        }
    }
}
