/*
 * Lets the user save and open the weeks-contributed report as a PDF. The constructor logs
 * analytics and stores the report passed in by the caller. It then calls Setup, which copies
 * totalSemanas into the bound SemanasCot text and wires DescargarCommand. Descargar decodes the
 * report's base64 reporte field into bytes and hands them as a stream to the save-and-open PDF
 * plugin, which opens the file inside the app. HomePageCommand pushes the home page and then runs
 * the page cleanup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using PelbeRen.Classes;
using static PelbeRen.Classes.Utils;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.SemanasCotizadas
{
    class DescargaComprobanteSCViewModel : ObservableObject
    {
        private Xamarin.Forms.INavigation navigation;

        #region Commands    
        public ICommand DescargarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        #endregion
        /// <summary>
        /// Backing field for SemanasCot; set it through the property so the view is notified.
        /// </summary>
        public string _SemanasCot;

        public string SemanasCot
        {
            get
            {
                return _SemanasCot;
            }
            set
            {
                _SemanasCot = value;
                OnPropertyChanged("SemanasCot");
            }
        }


        public PelbeRen.Entities.SemanasCotizadas reporteSemanasCotizadas = new PelbeRen.Entities.SemanasCotizadas();
        ILocalStorage _localStorage;
        PelbeRen.Entities.AppModel _appModel;

        public DescargaComprobanteSCViewModel(Xamarin.Forms.INavigation navigation, PelbeRen.Entities.SemanasCotizadas repSemanasCotizadas)
        {
            //Analytics
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Descarga_Comprobante");

            //Analytics
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Descarga_Comprobante", "Page");
            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 93,
                [ParameterName.ItemName] = "Descarga_Comprobante"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            this.navigation = navigation;
            // Setup reads this field, so it must be assigned before the Setup call below; a null
            // report makes Setup throw.
            reporteSemanasCotizadas = repSemanasCotizadas;
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
        }

        private void Setup(INavigation navigation)
        {
            SemanasCot = reporteSemanasCotizadas.totalSemanas.ToString();

            DescargarCommand = new Xamarin.Forms.Command(Descargar);
        }

        async void Descargar()
        {
            try
            {
                // ddMMyy gives six digits (day, month, two-digit year), so reports saved on the
                // same day get the same file name.
                var fileDate = DateTime.Now.ToString("ddMMyy");
                // Convert.FromBase64String throws FormatException for text that is not valid
                // base64 and ArgumentNullException for null; both end up in the catch below.
                var stream = new MemoryStream(Convert.FromBase64String(reporteSemanasCotizadas.reporte));
                
                await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView("ReporteSemanasCotizadas_" + fileDate + ".pdf", "application/pdf", stream, PDFOpenContext.InApp);
            }
            catch(Exception e)
            {
                // Failures are only written to the console; the user sees no message.
                Console.WriteLine(e.Message);
            }

        }
    }
}
