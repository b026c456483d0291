/*
 * Shows the name and CURP saved by the login and switches between a covered and a not-covered
 * layout depending on whether the stored NSS is empty. For the not-covered case it downloads a
 * certificate PDF by putting the stored person data into the query string of URL_CONSTANCIA, then
 * saves and opens the file in the app. All data comes from the AppModel that Setup reads from
 * ILocalStorage, so the login must have saved InfoSesion and RespuestaPersona before this page is
 * built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using Plugin.XamarinFormsSaveOpenPDFPackage;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.NoDerechohabiencia
{
    public class NoDerechohabienciaInfoViewModel : ObservableObject
    {
        INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        private string URL_VIGENCIA = Classes.AppConstants.Url("https://mobile-api.example/mscmov-derechohabiencia-rest/derechohabiencia/v1/ws/consultaVigencia/");//URL DEL SERVICIO
        /// <summary>
        /// The base address ends in '?', so the parameters are appended directly with no separator.
        /// </summary>
        private string URL_CONSTANCIA = Classes.AppConstants.Url("https://mobile-api.example/mscmov-derechohabiencia-rest/derechohabiencia/v1/ws/obtenerConstanciaExpose?");//URL DEL SERVICIO

        public ICommand CommandRealizarConsulta { get; set; }
        public ICommand CommandDescargar { get; set; }
        public ICommand HomePageCommand { get; set; }

        public string _lblNombre;
        public string lblNombre
        {
            get { return this._lblNombre; }
            set
            {
                this._lblNombre = value;
                OnPropertyChanged(nameof(lblNombre));
            }
        }

        public string _lblCURP;
        public string lblCURP
        {
            get { return this._lblCURP; }
            set
            {
                this._lblCURP = value;
                OnPropertyChanged(nameof(lblCURP));
            }
        }

        /// <summary>
        /// Setup always sets the two visibility flags as opposites, so exactly one layout is
        /// visible.
        /// </summary>
        public bool _lblVisibleDerechohabiente;
        public bool lblVisibleDerechohabiente
        {
            get { return this._lblVisibleDerechohabiente; }
            set
            {
                this._lblVisibleDerechohabiente = value;
                OnPropertyChanged(nameof(lblVisibleDerechohabiente));
            }
        }

        public bool _lblVisibleNoDerechohabiente;
        public bool lblVisibleNoDerechohabiente
        {
            get { return this._lblVisibleNoDerechohabiente; }
            set
            {
                this._lblVisibleNoDerechohabiente = value;
                OnPropertyChanged(nameof(lblVisibleNoDerechohabiente));
            }
        }

        /// <summary>
        /// Logs the screen to both analytics services, with item id 77 on the Firebase side, before
        /// Setup loads the data.
        /// </summary>
        public NoDerechohabienciaInfoViewModel(INavigation navigation)
        {
            _navigation = navigation;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("No_Derechohabiente_Info");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("No_Derechohabiente_Info", "Page");
            var parametros = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 77,
                [ParameterName.ItemName] = "No_Derechohabiente_Info"
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parametros);

            Setup(navigation);
        }

        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();

            // InfoSesion is read without a null check, so the stored model must contain session
            // info.
            lblNombre = _appModel.InfoSesion.PersonaNombre;
            lblCURP = _appModel.InfoSesion.CURP;
            // A non-empty NSS selects the covered layout; an empty NSS, as saved by the login's
            // no-NSS branch, selects the not-covered one.
            if (!string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
            {
                lblVisibleDerechohabiente = true;
                lblVisibleNoDerechohabiente = false;
            }
            else
            {
                lblVisibleDerechohabiente = false;
                lblVisibleNoDerechohabiente = true;
            }
            
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(_navigation);
            });

            // Makes no request; it only shows a message that points to the vigencia certificate,
            // with the busy state set and cleared around it.
            CommandRealizarConsulta = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                Utils.ShowMessage("La CURP ingresada cuenta con servicio médico, si lo desea puede ingresar al servicio digital Solicitud de Constancia de Vigencia de Derechos para comprobarlo.");
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            });

            CommandDescargar = new Command(async () =>
            {
                SetPageState(AppEnumerators.PageStateEnum.Processing);
                // Two digits each for day, month and year, so every download on the same day
                // produces the same file name.
                var date = DateTime.Now.ToString("ddMMyy");

                // The birth date is rebuilt from fixed offsets of a yyyy-MM-dd shaped string into
                // dd/MM/yyyy, so fechaNacimiento needs at least 10 characters. desEntidadNac takes
                // the two CURP characters at index 11, so the CURP needs at least 13. sexo maps
                // "H" to HOMBRE and anything else to MUJER, and nss is fixed to NO APLICA.
                var uri = new Uri(URL_CONSTANCIA + string.Format("nombre={0}&apPaterno={1}&apMaterno={2}&fecNacimiento={3}&desEntidadNac={4}&sexo={5}&nss=NO%20APLICA&curp={6}", _appModel.RespuestaPersona.respuesta.persona.nombre, _appModel.RespuestaPersona.respuesta.persona.primerApellido, _appModel.RespuestaPersona.respuesta.persona.segundoApellido, _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento.Substring(8, 2) + "/" + _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento.Substring(5, 2) + "/" + _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento.Substring(0, 4), _appModel.InfoSesion.CURP.Substring(11, 2), _appModel.RespuestaPersona.respuesta.persona.sexo == "H" ? "HOMBRE" : "MUJER", _appModel.InfoSesion.CURP));
                var httpClient = new HttpClient();
                try
                {
                    // The response is copied into a MemoryStream, which is then passed to
                    // SaveAndView with a dated file name and the PDF MIME type.
                    var streamAsync = await httpClient.GetStreamAsync(uri);
                    using (var stream = new MemoryStream())
                    {
                        await streamAsync.CopyToAsync(stream);
                        await CrossXamarinFormsSaveOpenPDFPackage.Current.SaveAndView("ConstanciaNoDerechohabiencia_"+date+".pdf", "application/pdf", stream, PDFOpenContext.InApp);
                    }
                }
                catch (Exception)
                {
                    // Any failure of the download or the save shows this message instead of
                    // leaving the command with an exception.
                    Utils.ShowMessage("No fue posible descargar la constancia, intente más tarde.");
                }
                finally
                {
                    // Clears the busy state whether the download succeeded or failed.
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
        }

    }
}
