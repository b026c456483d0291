/*
 * Loads the magazine issues and shows the newest one apart from the rest. The constructor logs the
 * screen, starts InitAsync without waiting and builds the commands in Setup. InitAsync shows a
 * loading dialog and fetches the issue list over HTTP. It sorts the issues by descending id and
 * decodes each base64 cover into an image source. The first issue is copied into Model_Revista and
 * removed from the list, and the remaining issues go into Obser_Revista. Btn_link opens the
 * featured issue's link, and Pdf opens the link of any issue passed in.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Hepers;
using PelbeRen.Interfaces;
using PelbeRen.Model.Revista;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.Revista
{
    public class RevistaViewModel : ObservableObject
    {

        #region Instancia
        /// <summary>
        /// The issue list address, passed through AppConstants.Url once for the whole class.
        /// </summary>
        static readonly string URL_Revistas = Classes.AppConstants.Url("https://revistas.example/mscmov-cmsrevista/apmid-cms/v1/revista/consultarRevistas");

        INavigation _navigation = null;

        public ICommand Btn_link { get; set; }

        public ICommand HomePageCommand { get; set; }

        /// <summary>
        /// Public backing fields: setting these directly raises no change notification, unlike the
        /// capitalized properties below.
        /// </summary>
        public ModeloRevista model_Revista { get; set; }
        public List<ModeloRevista> list_Revista { get; set; }
        public ObservableCollection<ModeloRevista> obser_Revista { get; set; }

        #endregion

        #region Propiedades

        public ModeloRevista Model_Revista
        {
            get { return model_Revista; }
            set
            {
                model_Revista = value;
                OnPropertyChanged("Model_Revista");
            }
        }

        public List<ModeloRevista> List_Revista
        {
            get { return list_Revista; }
            set
            {
                list_Revista = value;
                OnPropertyChanged("List_Revista");
            }
        }

        public ObservableCollection<ModeloRevista> Obser_Revista
        {
            get { return obser_Revista; }
            set
            {
                obser_Revista = value;
                OnPropertyChanged("Obser_Revista");
            }
        }

        #endregion

        public void Setup()
        {
            Btn_link = new Command(() =>
            {
                // Reads Model_Revista when tapped, so it opens whichever issue is featured at that
                // moment.
                Launcher.OpenAsync(new System.Uri(Model_Revista.link));
            });

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                // The home page is pushed before the earlier pages are removed.
                GarbagePageCollector.RemoveAllPages(_navigation);
            });
        }

        public RevistaViewModel(INavigation navigation)
        {
            _navigation = navigation;
            // Obtengo la instancia del servicio de análisis - Solo en Android, si es iOS se omite
            var analyticsService = DependencyService.Get<IAnalyticsService>();

            // Registro el evento de Analytics
            analyticsService?.LogEvent("Revista");

            // Registro en Firebase
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Revista", "Page");
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, new Dictionary<string, object>
            {
                // Coloco un número ficticio solo para probar el servicio
                { ParameterName.ItemId, 84 },
                { ParameterName.ItemName, "Revista" }
            });

            // InitAsync is not awaited, so Setup runs and the constructor returns while the list
            // is still loading; the properties fill in later and raise their change notifications.
            InitAsync();
            Setup();
        }



        public async Task InitAsync()
        {
            try
            {
                // Every path through InitAsync hides this dialog again, both in the try and in the
                // catch.
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Cargando...");

                string path = URL_Revistas;

                HttpHelper<List<ModeloRevista>> http = new HttpHelper<List<ModeloRevista>>();
                List<ModeloRevista> list_ModelRevt = await http.GetObjectAsync(path);

                // A null list skips all updates, so the featured issue and the list keep their
                // earlier values.
                if (list_ModelRevt != null)
                {
                    // Sorts by descending id, so index 0 is the highest idRevista. For example,
                    // ids 3, 7 and 5 become 7, 5 and 3: issue 7 is featured, and 5 and 3 go to
                    // Obser_Revista.
                    var item = list_ModelRevt.OrderByDescending(x => x.idRevista);
                    List_Revista = new List<ModeloRevista>();

                    foreach (ModeloRevista obj in item)
                    {
                        // Each issue is copied into a new object so that the decoded image can be
                        // added to it.
                        ModeloRevista modeloRevista = new ModeloRevista();
                        modeloRevista.idRevista = obj.idRevista;
                        modeloRevista.edicion = obj.edicion;
                        modeloRevista.mes = obj.mes;
                        modeloRevista.anio = obj.anio;
                        modeloRevista.descripcion = obj.descripcion;
                        modeloRevista.link = obj.link;
                        modeloRevista.imgOut = obj.imgOut;
                        // A cover that is not valid base64 throws here, and the catch ends loading
                        // without updating any of the properties.
                        byte[] Base64Stream = Convert.FromBase64String(obj.imgOut);
                        // The bytes are decoded once, and the factory builds a new stream over
                        // them each time the image is loaded.
                        modeloRevista.img = ImageSource.FromStream(() => new MemoryStream(Base64Stream));

                        List_Revista.Add(modeloRevista);
                    }

                    #region Ultima revista
                    // Index 0 is read after the loop, so an empty list throws here and ends in the
                    // catch with nothing shown.
                    Model_Revista = new ModeloRevista();
                    Model_Revista.idRevista = List_Revista[0].idRevista;
                    Model_Revista.edicion = List_Revista[0].edicion;
                    Model_Revista.mes = List_Revista[0].mes;
                    Model_Revista.anio = List_Revista[0].anio;
                    Model_Revista.descripcion = List_Revista[0].descripcion;
                    Model_Revista.link = List_Revista[0].link;
                    Model_Revista.imgOut = List_Revista[0].imgOut;
                    Model_Revista.img = List_Revista[0].img;
                    // The fields are filled after the new object was announced, so it is announced again.
                    OnPropertyChanged("Model_Revista");
                    #endregion

                    #region Todas las demas revistas
                    // Removes the featured issue from List_Revista itself, so afterwards that
                    // property also holds only the older issues.
                    List_Revista.RemoveAt(0);
                    var obser_List_Revista = List_Revista;
                    // The new collection copies the remaining items, so later changes to
                    // List_Revista do not show up in Obser_Revista.
                    Obser_Revista = new ObservableCollection<ModeloRevista>(obser_List_Revista);
                    #endregion
                }

                // The loading dialog is hidden whether or not a list came back.
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
            catch (Exception e)
            {
                // The exception text is only kept in a local, and no message is shown to the user.
                var error = e.Message;
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Opens the link of the issue passed in, the same way Btn_link does for the featured one.
        /// </summary>
        public void Pdf(ModeloRevista modeloRevista)
        {

            Launcher.OpenAsync(new System.Uri(modeloRevista.link));
           
        }


    }
}
