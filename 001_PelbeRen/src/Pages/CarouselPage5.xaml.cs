/*
 * Code-behind that only loads this content page's compiled XAML layout, with no other logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselPage5 : ContentPage
    {
        public CarouselPage5()
        {
            InitializeComponent();
        }
    }
}
