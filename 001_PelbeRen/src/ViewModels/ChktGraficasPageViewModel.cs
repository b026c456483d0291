/*
 * Shows one of two HTML charts, picked by an integer selection, through a WebView source. The
 * constructor logs the screen to analytics, stores the navigation and calls init, which reads two
 * embedded HTML files into text_diab and text_ht. Setting pEnfermedad to 0 or 1 copies the
 * matching text into the Html of the existing wCalendario_vm object, and any other value keeps the
 * current Html. Back pops one page, and Home pushes HomePage before calling RemoveAllPages.
 */
using System.Reflection;
using System.Windows.Input;
using System.IO;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels
{
    public class ChktGraficasPageViewModel:ObservableObject
    {
        INavigation inavigation;
      

        public ICommand BackPageCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        #region Propiedades...

        /// <summary>
        /// -1 is outside both handled cases, so wCalendario carries no chart text until pEnfermedad
        /// is set to 0 or 1.
        /// </summary>
        int enfermerdad_vm = -1;
        HtmlWebViewSource WebSource_vm = new HtmlWebViewSource();

        string source = "<html><body><h1>Xamarin.Forms</h1><p>Welcome to WebView.</p></body></html>";

        string text_diab="";
        string text_ht = "";

        HtmlWebViewSource wCalendario_vm = new HtmlWebViewSource();

        public HtmlWebViewSource wCalendario
        {
            get { return wCalendario_vm; }
            set
            {
                wCalendario_vm = value;
                OnPropertyChanged("wCalendario");
            }
        }
        public int pEnfermedad
        {
            get
            {
                return enfermerdad_vm;
            }
            set
            {
                // The object behind wCalendario is changed in place rather than replaced, and only
                // the pEnfermedad change is raised. For example, pEnfermedad = 1 puts text_ht into
                // that same instance's Html.
                switch (value)
                {
                    case 0:
                        wCalendario_vm.Html = text_diab;
                        break;
                    case 1:
                        wCalendario_vm.Html = text_ht;
                        break;
                }

                enfermerdad_vm = value;
                OnPropertyChanged("pEnfermedad");
            }
        }
        public HtmlWebViewSource WebSource
        {
            get { return WebSource_vm; }
            set
            {
                WebSource_vm = value;
                OnPropertyChanged("WebSource");
            }
        }

        #endregion
        public ChktGraficasPageViewModel(INavigation navigation)
        {

            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Graficas");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Graficas", "Page");
            var Datatobeshared = new System.Collections.Generic.Dictionary<string, object>
            {
                { ParameterName.ItemId, 25 },
                { ParameterName.ItemName, "CHKT_Graficas" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, Datatobeshared);


            Setup(navigation);
            // init runs inside the constructor, so both HTML texts are loaded before any selection
            // can copy them.
            init();

            BackPageCommand = new Command(() =>
            {
                inavigation.PopAsync();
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

        public void init()
        {
            var assembly = typeof(ChktGraficasPage).GetTypeInfo().Assembly;
            // These names must match the full manifest resource names in the assembly that holds
            // ChktGraficasPage. A missing resource gives a null stream, and the StreamReader
            // constructor then throws, so construction fails.
            Stream stream = assembly.GetManifestResourceStream("PelbeRen.WebFiles.DiabetesGraph.html");
            Stream stream2 = assembly.GetManifestResourceStream("PelbeRen.WebFiles.HipertensionGraph.html");

            // Disposing each reader also closes the resource stream underneath it.
            using (var reader = new System.IO.StreamReader(stream))
            {
                text_diab = reader.ReadToEnd();
            }
            using (var reader = new System.IO.StreamReader(stream2))
            {
                text_ht = reader.ReadToEnd();
            }

        }

    }
}
