/*
 * Loads the home screen's data: a carousel of header images and a fixed menu of options. The
 * constructor starts GetDataHeader, which logs analytics and then fills ListHeader either from the
 * local magazine store or from the remote carousel endpoint, depending on whether the stored rows
 * carry today's date. Each image arrives as Base64 text and is decoded into a stream-backed
 * ImageSource, and the finished list is published as OptionsHeader. After the carousel step
 * finishes or fails, InitAsync builds Options, so the menu appears only after the carousel work. A
 * loading dialog covers the whole sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using PelbeRen.Classes;
using PelbeRen.Global;
using PelbeRen.Hepers;
using PelbeRen.Interfaces;
using PelbeRen.Model.RevistaCarrusel;
using PelbeRen.Models;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels
{
    public class HomeViewModel : ObservableObject
    {

        /// <summary>
        /// Built once for the type, this endpoint is read by both download branches of
        /// GetDataHeader: the empty store and the stale store.
        /// </summary>
        static readonly String URL_Carrusel = Classes.AppConstants.Url("https://carousel-cms.example/apmid-cms/v1/carrusel/consultarCarrusels");

        INavigation _navigation;

        /// <summary>
        /// Setting these lowercase properties directly raises no change notification, so bindings
        /// only see changes made through the PascalCase wrappers below.
        /// </summary>
        public ObservableCollection<ModelMenuRevistaCarrusel> optionsHeader { get; set;}

        public List<ModelMenuRevistaCarrusel> listHeader { get; set;}
        public ObservableCollection<MenuOptionsModel> options { get; set; }

        /// <summary>
        /// GetDataHeader assigns a new list here and then calls Add on it. A List raises no
        /// collection events, so the UI sees the carousel through OptionsHeader, not through this
        /// property.
        /// </summary>
        public List<ModelMenuRevistaCarrusel> ListHeader
        {
            get { return listHeader; }
            set
            {
                listHeader = value;
                OnPropertyChanged(nameof(ListHeader));
            }
        }

        public ObservableCollection<MenuOptionsModel> Options
        {
            get { return options; }
            set
            {
                options = value;
                OnPropertyChanged(nameof(Options));
            }
        }

        /// <summary>
        /// Each loading branch ends by assigning a new collection copied from ListHeader. The UI
        /// gets the carousel in one notification rather than one item at a time.
        /// </summary>
        public ObservableCollection<ModelMenuRevistaCarrusel> OptionsHeader {
            get { return optionsHeader; }
            set {
                optionsHeader = value;
                OnPropertyChanged(nameof(OptionsHeader));
            }
        }

        /// <summary>
        /// Resolves the name as a file or bundled resource in the app package; it does not decode
        /// Base64 like the carousel images.
        /// </summary>
        ImageSource SetImage(String file)
        {
            return ImageSource.FromFile(file);
        }

        /// <summary>
        /// GetDataHeader is async void and is not awaited, so the constructor returns before
        /// loading ends. Options and OptionsHeader stay null until the load assigns them.
        /// </summary>
        public HomeViewModel()
        {
            GetDataHeader();
        }

        /// <summary>
        /// Despite the name, this runs synchronously. Each call assigns a fresh collection, so a
        /// second call rebuilds the 14 entries instead of appending duplicates. The order of the
        /// Add calls is the order shown in the menu.
        /// </summary>
        public void InitAsync()
        {
            Options = new ObservableCollection<MenuOptionsModel>();
            Options.Add(new MenuOptionsModel { Description = "Módulo Atención Respitatoria (MARSS)", ShortDescription = "", Image = SetImage ("ico_marss.png"), Pagina = PAGES.INSTALACIONES_PAGE });
            Options.Add(new MenuOptionsModel { Description = "Permiso COVID 4.0", ShortDescription = "", Image = SetImage("menupermisoscovid.png"), Pagina = PAGES.PERMISO_COVID });
            Options.Add(new MenuOptionsModel { Description = "Cita medicina familiar", ShortDescription = "xxxx", Image = SetImage("menucitamedica.png"), Pagina = PAGES.CITA_MEDICA_FAMILIAR });
            Options.Add(new MenuOptionsModel { Description = "CHKT en línea", ShortDescription = "xxxx", Image = SetImage("icono_CHKT_menu.png"), Pagina = PAGES.CHKT_EN_LINEA });
            Options.Add(new MenuOptionsModel { Description = "Vigencia de derechos", ShortDescription = "xxxx", Image = SetImage("menuvigenciaderechosylicencia140.png"), Pagina = PAGES.VIGENCIA_DERECHOS });
            Options.Add(new MenuOptionsModel { Description = "Alta o cambio de clínica", ShortDescription = "xxxx", Image = SetImage("menualtacambioclinica.png"), Pagina = PAGES.ALTA_CAMBIO_CLINICA });
            Options.Add(new MenuOptionsModel { Description = "Infórmate de tu familiar", ShortDescription = "xxxx", Image = SetImage("menuinformate.png"), Pagina = PAGES.INFORMATE_FAMILIAR });

            Options.Add(new MenuOptionsModel { Description = "Licencia 140 Bis", ShortDescription = "xxxx", Image = SetImage("Licencia140.png"), Pagina = PAGES.LICENCIA_140_BIS });

            Options.Add(new MenuOptionsModel { Description = "Reporte Personalizado de Cotización al DRARONO", ShortDescription = "xxxx", Image = SetImage("RPCI.png"), Pagina = PAGES.RPCI });

            Options.Add(new MenuOptionsModel { Description = "Código infarto", ShortDescription = "xxxx", Image = SetImage("menucodigoinfarto.png"), Pagina = PAGES.CODIGO_INFARTO });
            Options.Add(new MenuOptionsModel { Description = "Registro de discapacidad", ShortDescription = "xxxx", Image = SetImage("RegistroDiscapacidades.png"), Pagina = PAGES.REGISTRO_DISCAPACIDAD });
            Options.Add(new MenuOptionsModel { Description = "Violencia familiar y sexual", ShortDescription = "xxxx", Image = SetImage("icon_violencia.png"), Pagina = PAGES.VIOLENCIA_FAMILIAR });

            Options.Add(new MenuOptionsModel { Description = "Constancia de semanas cotizadas", ShortDescription = "xxxx", Image = SetImage("SemanasCotizadas.png"), Pagina = PAGES.CONSTANCIA_SEMANAS_COTIZADAS });
            Options.Add(new MenuOptionsModel { Description = "Constancia de no derechohabiencia", ShortDescription = "xxxx", Image = SetImage("IcoNODH.png"), Pagina = PAGES.CONSTANCIA_NO_DERECHOHABIENCIA });

            
        }
        /// <summary>
        /// Because this is async void, callers cannot await it or observe its failures. Every
        /// exception has to be handled by the catch below.
        /// </summary>
        public async void GetDataHeader()
        {
            // The matching HideLoading comes after the try/catch, so the dialog is dismissed after
            // both success and a caught failure.
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Cargando...");
            try
            {
                var analytics = DependencyService.Get<IAnalyticsService>();
                analytics?.LogEvent("Home");

                CrossFirebaseAnalytics.Current.SetCurrentScreen("Home", "Page");
                Dictionary<string, object> parameters = new Dictionary<string, object>{
                        { ParameterName.ItemId,1},
                        { ParameterName.ItemName,"Home"}
                    };
                CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

                // A new list is assigned before any branch runs. A repeated call therefore starts
                // an empty carousel instead of adding to the previous one.
                ListHeader = new List<ModelMenuRevistaCarrusel>();
                // The date is compared as text in the current culture. For example, if the rows
                // were saved yesterday, listexist[0].day differs from this string, and the stale
                // branch deletes and downloads again.
                var day = DateTime.Now.Date.ToString();
                var listexist = await App.Database.ListMagazine();
    
                // An empty store means this is the first load, or the last download returned
                // nothing. The carousel is fetched, decoded and saved row by row with today's
                // date.
                if (listexist.Count == 0)
                {
                    HttpHelper<List<ModelMenuRevistaCarrusel>> httpHelper = new HttpHelper<List<ModelMenuRevistaCarrusel>>();
                    var listheader = await httpHelper.GetObjectAsync(URL_Carrusel);
                    // A null response leaves the carousel empty and OptionsHeader unassigned, but
                    // the menu is still built afterwards.
                    if (listheader != null)
                    {
                        foreach (var item in listheader)
                        {
                            var model = new ModelMenuRevistaCarrusel();
                            model.idCarrusel = item.idCarrusel;
                            model.url = item.url;
                            model.idImagen = item.idImagen;
                            model.imgOut = item.imgOut;
                            // imgOut must be valid Base64; a null or malformed value throws here,
                            // and the catch below then ends the carousel load and builds the menu.
                            byte[] Base64Stream = Convert.FromBase64String(item.imgOut);
                            model.ImgO = ImageSource.FromStream(() => new System.IO.MemoryStream(Base64Stream));
                            ListHeader.Add(model);

                            // A null url is stored as an empty string. The day is recomputed for
                            // each row, so rows saved across midnight could carry different dates.
                            var magazine = new Magazine_Carousel { url = item.url == null ? "" :item.url, imgOut = item.imgOut, idCarrusel = item.idCarrusel, idImagen = item.idImagen, day = DateTime.Now.Date.ToString() };
                            await App.Database.SaveMagazine(magazine);
                        }
                        var listresult = new List<Magazine_Carousel>();
                        listresult = await App.Database.ListMagazine();
                        OptionsHeader = new ObservableCollection<ModelMenuRevistaCarrusel>(ListHeader);
                    }
                }
                // listexist is the snapshot taken before any download. A store filled by the
                // branch above therefore does not fall into this branch during the same call.
                if (listexist.Count >= 1)
                {
                    // Freshness is judged by the first stored row only. The other rows are assumed
                    // to share its date.
                    if (listexist[0].day != day)
                    {
                        // The store is cleared before the download. If the response is null, the
                        // store stays empty and the next call takes the empty-store branch.
                        await App.Database.DeleteMagazine();
                        HttpHelper<List<ModelMenuRevistaCarrusel>> httpHelper = new HttpHelper<List<ModelMenuRevistaCarrusel>>();
                        var listheader = await httpHelper.GetObjectAsync(URL_Carrusel);
                        if (listheader != null)
                        {
                            foreach (var item in listheader)
                            {
                                var model = new ModelMenuRevistaCarrusel();
                                model.idCarrusel = item.idCarrusel;
                                model.url = item.url;
                                model.idImagen = item.idImagen;
                                model.imgOut = item.imgOut;
                                byte[] Base64Stream = Convert.FromBase64String(item.imgOut);
                                model.ImgO = ImageSource.FromStream(() => new System.IO.MemoryStream(Base64Stream));
                                ListHeader.Add(model);

                                var magazine = new Magazine_Carousel { url = item.url == null ? "" : item.url, imgOut = item.imgOut, idCarrusel = item.idCarrusel, idImagen = item.idImagen, day = DateTime.Now.Date.ToString() };
                                await App.Database.SaveMagazine(magazine);
                            }
                            OptionsHeader = new ObservableCollection<ModelMenuRevistaCarrusel>(ListHeader);
                        }
                    }
                    else
                        if (listexist[0].day == day) {
                        // The store is read again instead of reusing listexist. The decode step
                        // here needs each stored imgOut to be valid Base64, just as the download
                        // branches do.
                        var listexistore = await App.Database.ListMagazine();
                        foreach (var item in listexistore)
                        {
                            var model = new ModelMenuRevistaCarrusel();
                            model.idCarrusel = item.idCarrusel;
                            model.url = item.url;
                            model.idImagen = item.idImagen;
                            model.imgOut = item.imgOut;
                            byte[] Base64Stream = Convert.FromBase64String(item.imgOut);
                            model.ImgO = ImageSource.FromStream(() => new System.IO.MemoryStream(Base64Stream));
                            ListHeader.Add(model);
                        }
                        OptionsHeader = new ObservableCollection<ModelMenuRevistaCarrusel>(ListHeader);
                        

                    }
                }
                // The menu is built after the carousel work completes; if anything above
                // throws, the catch logs it and builds the menu instead.
                InitAsync();

            }catch (Exception ex)
            {
                var message = ex.Message;
                // The exception goes only to debug output. The user sees no error, only the
                // loading dialog closing.
                System.Diagnostics.Debug.WriteLine(ex);
                // The menu is built only if it does not exist yet, so a failure that occurs after
                // InitAsync has run does not rebuild it.
                if (Options == null)
                    InitAsync();
            }
            // This line is reached on both paths because every exception inside the try is caught
            // above.
            Acr.UserDialogs.UserDialogs.Instance.HideLoading(); 
        }
    }
}
