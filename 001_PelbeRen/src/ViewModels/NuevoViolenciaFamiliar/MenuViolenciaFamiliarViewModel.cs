/*
 * Acts as the view model for the family-violence menu, loading the stored `AppModel` and choosing
 * the `InfoViolencia` entry that matches the session CURP. Each of its four commands runs one
 * action. The survey command reconciles the person record with `ServiceClient`, writes the result
 * into the local store and then chooses which questionnaire page to push, based on the server's
 * latest questionnaire. The chat, directory and panic commands record an event and then open a URI
 * or push a page. Every action sets the page to Processing first and back to Waiting at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Interfaces;
using PelbeRen.Entities;
using PelbeRen.Pages.ViolenciaFamiliar;
using PelbeRen.NuevoViolenciaFamiliar;
using Plugin.FirebaseAnalytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using PelbeRen.Pages.NuevoViolenciaFamiliar;

namespace PelbeRen.ViewModels.NuevoViolenciaFamiliar
{
    public class MenuViolenciaFamiliarViewModel : Classes.ObservableObject
    {
        #region Fields
        private ILocalStorage _localStorage;
        /// <summary>
        /// In-memory copy of the local store; every change to `InfoViolencia` reaches the device
        /// only through a later `SaveLocalData(_appModel)` call.
        /// </summary>
        private AppModel _appModel;
        private INavigation _navigation;
        /// <summary>
        /// Holds the last age computed by `calcularEdad`.
        /// </summary>
        private int edad;
        #endregion

        #region Properties
        public ICommand EncuestaCommand { get; set; }
        public ICommand AsistenciaCommand { get; set; }
        public ICommand CentrosCommand { get; set; }
        public ICommand LlamarCommand { get; set; }
        #endregion

        /// <summary>
        /// Working record for the session's CURP; a fresh instance has a null `curp`, which
        /// `EvaluarEncuesta` treats as the sign that no stored entry exists yet.
        /// </summary>
        private InfoViolencia infoViolencia = new InfoViolencia();


        #region Methods
        public MenuViolenciaFamiliarViewModel(INavigation navigation)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();

            _appModel = _localStorage.ReadLocalData();

            // With an empty list the working record stays the fresh instance from the field
            // initializer.
            if(_appModel.InfoViolencia.Count() > 0)
            {
                // Takes the first stored entry whose `curp` equals the session CURP; when none
                // matches, a fresh instance is used instead.
                infoViolencia = _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).FirstOrDefault();

                if (infoViolencia == null)
                {
                    infoViolencia = new InfoViolencia();
                }
            }

            //se inicializa la varia que se usa para save y analizar los cuestionarios


            var analyticsService = DependencyService.Get<IAnalyticsService>();

            // Llamada distinta dependiendo de la plataforma en la que nos encontramos
            analyticsService?.LogEvent("Menu_Violencia_Familiar");

            

            // Reports the screen name and a select-content event to Firebase Analytics, with the
            // item id passed through as given.
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Menu_Violencia_Familiar", "Page");

            Dictionary<string, object> eventValue = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 80 },
                { ParameterName.ItemName, "Menu_Violencia_Familiar" }
            };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, eventValue);

            // Binds the commands; until this runs they are null and bound buttons have nothing to
            // execute.
            Setup();
        }


        public async void Setup()
        {
            try
            {
                // Each command calls one `Evaluar` method; those methods are `async void`, so the
                // command returns as soon as the method reaches its first await.
                EncuestaCommand = new Command(() => EvaluarEncuesta());
                AsistenciaCommand = new Command(async () => EvaluarChat());
                CentrosCommand = new Command(async () => EvaluarDirectorio());
                LlamarCommand = new Command(() => EvaluarPanico());
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>
        /// Opens the device dialer with `number`; unsupported devices and any other failure are
        /// caught and ignored.
        /// </summary>
        void MakeCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);

            }
            catch (FeatureNotSupportedException ex)
            {
                // PhoneDialer is not supported on this device.
            }
            catch (Exception ex)
            {
                // Other error has occurred.
                var m = ex.Message;
            }
        }

        /// <summary>
        /// Computes whole years between the two dates and also stores them in `edad` and
        /// `App.edad`. Example: birth month 5 day 20, today month 3 day 10, year difference 24:
        /// `meses` is -2, so `edad` becomes 23; `meses` becomes 10, drops to 9 because day 10 &lt;
        /// 20, and 9 % 12 = 9.
        /// </summary>
        int calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int edad = hoy.Year - fnacimiento.Year;
            int meses = hoy.Month - fnacimiento.Month;

            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))
                --edad;
            // Adding 12 keeps the month count non-negative before the modulo; the month value is
            // only written to debug output.
            meses = 12 + meses;

            if (hoy.Day < fnacimiento.Day)
                --meses;
            meses %= 12;

            System.Diagnostics.Debug.WriteLine($"Pacient is {edad} years and {meses} months old");

            this.edad = edad;

            App.edad = edad.ToString();

            return edad;
        }
        #endregion

        /// <summary>
        /// Runs the survey flow: sync the person record with the server, save it locally, then
        /// route by the state of the latest questionnaire.
        /// </summary>
        async void EvaluarEncuesta()
        {
            SetPageState(Classes.AppEnumerators.PageStateEnum.Processing);

            // Re-reads the matching entry, since the stored list may have changed since the
            // constructor ran.
            if (_appModel.InfoViolencia.Count() > 0)
            {
                infoViolencia = _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).FirstOrDefault();

                if (infoViolencia == null)
                {
                    infoViolencia = new InfoViolencia();
                }
            }

            var personaVF = new PersonaVF();

            personaVF = await ServiceClient.ObtenerPersonaVF(_appModel.InfoSesion.CURP);

            var persona = personaVF;

            // A null `message` is taken to mean the server already knows this CURP, so that record
            // is updated; otherwise a new person is built and added.
            if (persona.message == null)
            {
                var obj = new PersonaVF();

                obj.curp = persona.curp;
                obj.correo = persona.correo;
                obj.nombre = persona.nombre;
                obj.telefonoCasa = persona.telefonoCasa;
                obj.telefonoCelular = persona.telefonoCelular;
                obj.observaciones = persona.observaciones;
                obj.sexo = persona.sexo;
                obj.edad = persona.edad;

                // `derechoHabiente` is 1 when the session has a non-empty NSS and 0 when it is
                // null or empty.
                if (_appModel.InfoSesion.NSS != null && _appModel.InfoSesion.NSS != string.Empty)
                {
                    obj.derechoHabiente = 1;
                }
                else
                {
                    obj.derechoHabiente = 0;
                }

                persona = await ServiceClient.ActualizarPersonaVF(obj);

            }
            else
            {
                var newUserVF = new PersonaVF();

                newUserVF.curp = _appModel.InfoSesion.CURP;
                newUserVF.correo = _appModel.InfoSesion.Correo;
                // The name is the three name parts from `RespuestaPersona`, joined by single
                // spaces.
                newUserVF.nombre = $"{ _appModel.RespuestaPersona.respuesta.persona.nombre } { _appModel.RespuestaPersona.respuesta.persona.primerApellido } { _appModel.RespuestaPersona.respuesta.persona.segundoApellido }";
                newUserVF.telefonoCasa = null;
                newUserVF.telefonoCelular = null;
                newUserVF.observaciones = null;
                // Uses the single character at index 10 of the CURP as the sex value; this needs a
                // CURP of at least 11 characters.
                newUserVF.sexo = _appModel.InfoSesion.CURP.Substring(10, 1);
                // `Convert.ToDateTime` throws on a birth date it cannot parse; as a side effect,
                // the call also sets `App.edad`.
                newUserVF.edad = calcularEdad(Convert.ToDateTime(_appModel.RespuestaPersona.respuesta.persona.fechaNacimiento), DateTime.Today);

                if (_appModel.InfoSesion.NSS != null && _appModel.InfoSesion.NSS != string.Empty)
                {
                    newUserVF.derechoHabiente = 1;
                }
                else
                {
                    newUserVF.derechoHabiente = 0;
                }

                persona = await ServiceClient.AgregarPersonaVF(newUserVF);

            }


            // A null `curp` means the working record is a fresh instance, so it is stamped with
            // the session CURP and appended to the stored list.
            if (infoViolencia.curp == null)
            {
                infoViolencia.curp = _appModel.InfoSesion.CURP;
                infoViolencia.personaVF = persona;

                _appModel.InfoViolencia.Add(infoViolencia);
            }
            else
            {


                infoViolencia.personaVF = persona;


                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x => { x = infoViolencia; return x; }).ToList();
            }
            // Persists the person record before any questionnaire lookup, so it stays saved even
            // if a later call fails.
            _localStorage.SaveLocalData(_appModel);

            // A false result skips all questionnaire handling and goes straight to the entity
            // page.
            bool exisEncuesta = await ServiceClient.ObtenerExisteEncuesta(_appModel.InfoSesion.CURP);

            if (exisEncuesta)
            {
                var cuestionarioInfo = await ServiceClient.ObtenerUltimoCuestionarioVF(_appModel.InfoSesion.CURP);

                // A missing latest questionnaire, or one with zero detection points, resets the
                // local state: four empty questionnaires, detection marked incomplete and the
                // registration id cleared.
                if (cuestionarioInfo == null || cuestionarioInfo.puntosDeteccionViolencia == 0)
                {
                    infoViolencia.cuestionarioViolenciaPsicologica = new CuestionarioViolenciaPsicologica()
                    {
                        listRespuestaInDTO = new List<RespuestasDTO>()
                    };

                    infoViolencia.cuestionarioViolenciaFisica = new CuestionarioViolenciaFisica()
                    {
                        listRespuestaInDTO = new List<RespuestasDTO>()
                    };

                    infoViolencia.cuestionarioViolenciaSexual = new CuestionarioViolenciaSexual()
                    {
                        listRespuestaInDTO = new List<RespuestasDTO>()
                    };

                    infoViolencia.cuestionarioGradoViolencia = new CuestionarioGradoViolencia()
                    {
                        listRespuestaInDTO = new List<RespuestasDTO>()
                    };

                    infoViolencia.cuestionarioDeteccionCompleto = false;

                    // `Select` with a side-effecting lambda only runs when enumerated, so each
                    // `ToList()` is what actually writes the value into the matching stored
                    // entries.
                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                        .Select(x => { x.idRegistroCuestionario = null; return x; })
                        .ToList();


                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                        .Select(x => { x.cuestionarioViolenciaPsicologica = infoViolencia.cuestionarioViolenciaPsicologica; return x; })
                        .ToList();

                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                        .Select(x => { x.cuestionarioViolenciaFisica = infoViolencia.cuestionarioViolenciaFisica; return x; })
                        .ToList();

                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                        .Select(x => { x.cuestionarioViolenciaSexual = infoViolencia.cuestionarioViolenciaSexual; return x; })
                        .ToList();

                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                        .Select(x => { x.cuestionarioGradoViolencia = infoViolencia.cuestionarioGradoViolencia; return x; })
                        .ToList();

                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                        .Select(x => { x.cuestionarioDeteccionCompleto = infoViolencia.cuestionarioDeteccionCompleto; return x; })
                        .ToList();

                    _localStorage.SaveLocalData(_appModel);

                    // After the reset the user restarts from entity selection.
                    await _navigation.PushAsync(new ViolenciaEntidadesPage());
                }
                else
                {
                    // From here the server's questionnaire record becomes the working record.
                    infoViolencia = cuestionarioInfo;

                    infoViolencia.ubicacion = new Ubicacion();

                    // A location is filled only when the server gives an entity id; the locality
                    // id and name fill the municipality fields.
                    if (cuestionarioInfo.idEntidad != null)
                    {
                        infoViolencia.ubicacion.idEntidad = cuestionarioInfo?.idEntidad.ToString();
                        infoViolencia.ubicacion.nombreEntidad = cuestionarioInfo?.nombreEntidad;

                        infoViolencia.ubicacion.idMunicipio = cuestionarioInfo?.idLocalidad.ToString();
                        infoViolencia.ubicacion.nombreMunicipio = cuestionarioInfo?.nombreLocalidad;
                    }

                    if (infoViolencia == null)
                    {
                        _appModel.InfoViolencia.Add(infoViolencia);
                    }
                    else
                    {

                        // Only `curp`, `fechaHora`, `idEstatus` and `idRegistroCuestionario` are
                        // copied into the stored entries that match the session CURP.
                        _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                            .Select(x => { x.curp = infoViolencia.curp; return x; })
                            .ToList();

                        _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                            .Select(x => { x.fechaHora = infoViolencia.fechaHora; return x; })
                            .ToList();

                        _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                            .Select(x => { x.idEstatus = infoViolencia.idEstatus; return x; })
                            .ToList();

                        _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                            .Select(x => { x.idRegistroCuestionario = infoViolencia.idRegistroCuestionario; return x; })
                            .ToList();

                    }
                    _localStorage.SaveLocalData(_appModel);

                    // Without an entity the user must pick one first, whatever the status.
                    if (infoViolencia.idEntidad == null)
                    {
                        await _navigation.PushAsync(new ViolenciaEntidadesPage());

                    }
                    else
                    {
                        // Routes by status: 1 opens the questionnaire, 2 depends on the detection
                        // points, 3 loads the survey list for the second questionnaire, and 4
                        // pushes nothing.
                        switch (infoViolencia.idEstatus)
                        {
                            case 1:

                                await _navigation.PushAsync(new ViolenciaCuestionarioPage());
                                break;
                            case 2:
                                // Zero or null points go back to entity selection; any positive
                                // value opens the final page.
                                if (infoViolencia.puntosDeteccionViolencia == 0 || infoViolencia.puntosDeteccionViolencia == null)
                                {
                                    await _navigation.PushAsync(new ViolenciaEntidadesPage());
                                }
                                else if (infoViolencia.puntosDeteccionViolencia > 0)
                                {
                                    await _navigation.PushAsync(new FinalizaCuestionario1Page());
                                }
                                break;
                            case 3:
                                // The survey list is fetched before navigating and is handed to
                                // the page's constructor.
                                var ListEncuestas = await ServiceClient.ObtenerEncuestaViolencia();
                                await _navigation.PushAsync(new ViolenciaCuestionario2Page(ListEncuestas));

                                break;
                            case 4:

                                break;
                        }
                    }

                }

            }
            else
            {
                // With no survey on the server, the flow starts at entity selection.
                await _navigation.PushAsync(new ViolenciaEntidadesPage());
            }
            // Restores the Waiting state after navigation; any exception above skips this line and
            // leaves the page in Processing.
            SetPageState(Classes.AppEnumerators.PageStateEnum.Waiting);

        }


        /// <summary>
        /// Records a chat visit and opens the chat address in the system handler.
        /// </summary>
        async void EvaluarChat()
        {
            
            SetPageState(Classes.AppEnumerators.PageStateEnum.Processing);

            // The event call is not awaited, so the launch does not wait for it.
            ServiceClient.RegistrarEventoVF(_appModel.InfoSesion.CURP, "VISITACHAT");

            await Launcher.OpenAsync(new Uri("https://203.0.113.10/Chat_Yo_Decido/"));

            SetPageState(Classes.AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Records a directory visit and pushes the help-centres directory page.
        /// </summary>
        async void EvaluarDirectorio()
        {

            SetPageState(Classes.AppEnumerators.PageStateEnum.Processing);

            ServiceClient.RegistrarEventoVF(_appModel.InfoSesion.CURP, "DIRECTORIO");

            await _navigation.PushAsync(new DirectorioCentrosAyudaPage());

            SetPageState(Classes.AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Records a panic event and opens a `tel:` URI through the system handler.
        /// </summary>
        void EvaluarPanico()
        {
            SetPageState(Classes.AppEnumerators.PageStateEnum.Processing);

            ServiceClient.RegistrarEventoVF(_appModel.InfoSesion.CURP, "PANICO");

            // `OpenAsync` is not awaited, so the page returns to Waiting right after the launch is
            // requested.
            Launcher.OpenAsync(new Uri("tel:911"));

            SetPageState(Classes.AppEnumerators.PageStateEnum.Waiting);
        }
    }
}
