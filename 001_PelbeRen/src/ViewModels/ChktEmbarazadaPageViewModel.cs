/*
 * Logs this screen to analytics through both the injected service and Firebase, keeps the
 * navigation, and builds three commands. SiPageCommand sets MujerEmbarazada to true on the shared
 * App.global state and opens ChktMensajeResultadoPage with false. NoPageCommand goes on to the
 * antecedentes questionnaire. HomePageCommand pushes HomePage and only then calls RemoveAllPages.
 */
using System.Windows.Input;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CHKT;

namespace PelbeRen.ViewModels
{
    public class ChktEmbarazadaPageViewModel:ObservableObject
    {
        INavigation inavigation;
        public ICommand SiPageCommand { get; set; }
        public ICommand NoPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        public ChktEmbarazadaPageViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Embarazada");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Embarazada", "Page");
            // ItemId and ItemName are sent together in the select-content event, and each view
            // model here sends its own pair.
            var Datatobeshared = new System.Collections.Generic.Dictionary<string, object>
            {
                { ParameterName.ItemId, 24 },
                { ParameterName.ItemName, "CHKT_Embarazada" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, Datatobeshared);

            Setup(navigation);

            // These pushes are not awaited, so the command returns before navigation finishes.
            SiPageCommand = new Command(()=>
            {
                App.global.MujerEmbarazada = true;
                inavigation.PushAsync(new ChktMensajeResultadoPage(false));
            });

            NoPageCommand = new Command(() =>
            {
                inavigation.PushAsync(new Pages.CHKTCuestionarios.ChktCuestionarioAntecedentes());
            });

            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

        }

        void Setup(INavigation navigation)
        {
            this.inavigation = navigation;

        }
    }
}
