/*
 * Starts the app on its home page and checks the start-up path: the loading page was shown, the
 * main page is a master page with a filled side menu, and the home view model holds 14 tiles and a
 * carousel header.
 */
using System.Linq;
using PelbeRen.Models;
using PelbeRen.Pages;
using PelbeRen.Pages.AltaCambioUMF;
using PelbeRen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace PelbeRen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartsOnTheSplashThenHomeWithTilesCarouselAndSideMenu()
        {
            var home = AppHost.Home();

            Assert.Contains(Host.Shown, p => p is LoadingPage);
            var master = Assert.IsType<MasterPage>(Application.Current.MainPage);
            Assert.NotEmpty(master.menuPage.Menu.ItemsSource.Cast<object>());
            var vm = (HomeViewModel)home.BindingContext;
            Assert.Equal(14, vm.Options.Count);
            Assert.Equal(PAGES.VIGENCIA_DERECHOS, vm.Options[4].Pagina);
            Assert.NotEmpty(vm.OptionsHeader);

            // The tap uses the fifth option's own Description, so the tapped tile is the one whose
            // VIGENCIA_DERECHOS target was checked above.
            AppHost.Tap(vm.Options[4].Description);
            AppHost.WaitFor<ConsultaCURPPage>();
        }
    }
}
