/*
 * Drives a notice page whose one action returns the user to the home page. The constructor loads
 * the saved app model from local storage, reports the screen to Firebase Analytics with a fixed
 * item id and name, and then builds ContinuarCommand. While the push runs, the page state is
 * Processing; it goes back to Waiting once the push completes.
 */
using PelbeRen.Classes;
using static PelbeRen.Classes.Utils;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.Generic;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels.SemanasCotizadas
{
    public class AvisoSemanasCotizadas : ObservableObject
    {
        private Xamarin.Forms.INavigation navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;

        public ICommand ContinuarCommand { get; set; }

        private PelbeRen.Entities.SemanasCotizadas reporteSemanasCotizadas = new PelbeRen.Entities.SemanasCotizadas();

        public AvisoSemanasCotizadas(INavigation navigation)

        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            this.navigation = navigation;

            //Analytics
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Aviso_Semanas_Cotizadas", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 91,
                [ParameterName.ItemName] = "Aviso_Semanas_Cotizadas"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            Setup();


        }

        private void Setup()
        {
            // The lambda wraps Continuar because Continuar is async void and cannot be awaited;
            // the command does not wait for it, and errors are handled inside it.
            ContinuarCommand = new Command(() =>
            {
                Continuar();
            });
        }

        async void Continuar()
        {
            try
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);

                await navigation.PushAsync(new HomePage());

                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch
            {
                // Any exception from the push, whatever its cause, is reported with this same
                // timeout message.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
        }
    }
}
