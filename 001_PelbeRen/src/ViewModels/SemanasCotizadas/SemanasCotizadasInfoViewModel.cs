/*
 * Drives an information page that leads into the report request. The constructor logs analytics,
 * stores the navigation and wires ContinuarCommand, which pushes
 * SemanasCotizadasSolicitarReportePage. HomePageCommand pushes the home page and then runs the
 * page cleanup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.SemanasCotizadas;
using Xamarin.Forms;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.ViewModels.SemanasCotizadas
{
    class SemanasCotizadasInfoViewModel : ObservableObject
    {
        INavigation inavigation;
        #region Commands    
        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        #endregion

        public SemanasCotizadasInfoViewModel(INavigation navigation)
        {
            //Analytics
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Semanas_-Cotizadas_Informacion");

            //Analytics
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Semanas_Cotizadas_Informacion", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 95,
                [ParameterName.ItemName] = "Semanas_Cotizadas_Informacion"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);


            inavigation = navigation;
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                // The push goes through the field while the cleanup uses the constructor argument;
                // Setup sets both to the same object.
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }

        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            // Continuar is async void, so the command starts the push without waiting for it to
            // finish.
            ContinuarCommand = new Xamarin.Forms.Command(Continuar);
        }

        async void Continuar()
        {
            await inavigation.PushAsync(new SemanasCotizadasSolicitarReportePage());
        }
    }
}
