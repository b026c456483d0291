/*
 * Variant page bound to the same InfoUMFActualPageViewModel type, with the same iOS bar setup. On
 * Android, every appearance calls GarbagePageCollector.RemoveAllPages unconditionally, with no
 * stack check and no exception handling.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelbeRen.Classes;
using PelbeRen.ViewModels.AltaCambioUMF;
using Acr.UserDialogs;
using static PelbeRen.Classes.AppEnumerators;

namespace PelbeRen.Pages.AltaCambioUMF
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class InfoUMFActualPageLog : ContentPage
    {
        public InfoUMFActualPageLog(ModoLogin modo)
        {
            InitializeComponent();

            BindingContext = new InfoUMFActualPageViewModel(this.Navigation, modo, UserDialogs.Instance);

            if (Device.OS == TargetPlatform.iOS)
            {
                NavigationPage.SetHasNavigationBar(this, true);
                NavigationPage.SetHasBackButton(this, false);
            }

            this.Appearing += (sender, e) =>
            {
            };
        }

        protected override void OnAppearing()
        {
            // Unlike InfoUMFActualPage, there is no ConsultaCURPPage test here, and any exception
            // propagates out of OnAppearing.
            if (Device.OS == TargetPlatform.Android)
            {
                GarbagePageCollector.RemoveAllPages(this.Navigation);
            }

        }
    }
}
