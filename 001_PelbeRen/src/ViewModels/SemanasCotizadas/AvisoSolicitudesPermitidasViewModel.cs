/*
 * Shows the message carried by a weeks-contributed report and offers two ways back to the home
 * page. The caller passes in the report object. The constructor copies its mensaje into
 * lblMensajeReporte once, so later changes to that object do not reach the view. TerminarCommand
 * only pushes HomePage. HomePageCommand also runs the page cleanup after the push.
 */
using PelbeRen.Classes;
using static PelbeRen.Classes.Utils;
using PelbeRen.Interfaces;
using PelbeRen.Pages.SemanasCotizadas;
using PelbeRen.Pages;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels.SemanasCotizadas
{
    class AvisoSolicitudesPermitidasViewModel : ObservableObject
    {
        private Xamarin.Forms.INavigation navigation;

        #region Commands    
        public ICommand TerminarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Backing field for lblMensajeReporte; writing it directly skips the change notification,
        /// so the view only updates through the property.
        /// </summary>
        public string _lblMensajeReporte;
        public string lblMensajeReporte
        {
            get
            {
                return _lblMensajeReporte;
            }
            set
            {
                _lblMensajeReporte = value;
                OnPropertyChanged("lblMensajeReporte");
            }
        }
        #endregion

        public PelbeRen.Entities.SemanasCotizadas reporteSemanasCotizadas = new PelbeRen.Entities.SemanasCotizadas();

        public AvisoSolicitudesPermitidasViewModel(INavigation navigation, PelbeRen.Entities.SemanasCotizadas repSemanasCotizadas)
        {
            //Analytics
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Aviso_Solicitudes_Permitidas");

            this.navigation = navigation;
            // Must be assigned before the next line reads mensaje; a null report makes that read
            // throw.
            reporteSemanasCotizadas = repSemanasCotizadas;
            lblMensajeReporte = reporteSemanasCotizadas.mensaje;

            //Analytics
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Aviso_Solicitudes_Permitidas", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 92,
                [ParameterName.ItemName] = "Aviso_Solicitudes_Permitidas"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            Setup(navigation);

            // Uses the constructor's navigation argument; the cleanup call runs only after the
            // push has completed.
            HomePageCommand = new Command(async () =>
            {
                await navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        private void Setup(INavigation navigation)
        {
            this.navigation = navigation;

            // Terminar is async void, so the command does not wait for the push, and no page
            // cleanup follows it.
            TerminarCommand = new Xamarin.Forms.Command(Terminar);
        }

        async void Terminar()
        {
            await navigation.PushAsync(new HomePage());
        }
    }
}
