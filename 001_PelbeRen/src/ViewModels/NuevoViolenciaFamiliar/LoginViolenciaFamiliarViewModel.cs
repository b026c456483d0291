/*
 * Backs the sign-in screen of the family-violence service, where the user enters a CURP and an
 * email and NextPageCommand chooses the next page. The command first asks a validator whether the
 * pair is already registered and, if it is, goes to the home page. Otherwise it looks up the
 * person's NSS, stores the session in the locally saved AppModel, and creates or updates the
 * person's record on the server. It then keeps an InfoViolencia entry per CURP in
 * AppModel.InfoViolencia, merges in the latest questionnaire when a survey exists, saves the model
 * and pushes the page that matches the questionnaire's state.
 */
#pragma warning disable CS0169
using System;
using Acr.UserDialogs;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.NuevoViolenciaFamiliar;
using PelbeRen.Pages;
using PelbeRen.Pages.NuevoViolenciaFamiliar;
using Plugin.FirebaseAnalytics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.NuevoViolenciaFamiliar
{
    public class LoginViolenciaFamiliarViewModel : ObservableObject
    {

        #region Propiedades

        /// <summary>
        /// The cast runs when the view model is built, so it throws InvalidCastException unless the
        /// app's main page is a MasterPage. The command uses it to replace the menu items after an
        /// NSS is found.
        /// </summary>
        public MasterPage master = (MasterPage)Application.Current.MainPage;

        INavigation _navigation;
        ILocalStorage _localStorage;
        AppModel _appModel;
        /// <summary>
        /// Written by calcularEdad together with App.edad.
        /// </summary>
        int edad;

        /// <summary>
        /// Assigned once, in Setup. Before Setup runs it is null.
        /// </summary>
        public ICommand NextPageCommand { get; set; }

        /// <summary>
        /// Working record for the CURP being signed in. The command swaps it for a stored entry, a
        /// fresh instance or the server's latest questionnaire. It keeps its value between runs of
        /// the command.
        /// </summary>
        InfoViolencia infoViolencia = new InfoViolencia();

        /// <summary>
        /// Only its ValidaResgistroArco result is used, and a return of 1 sends the user straight
        /// to the home page.
        /// </summary>
        LoginValidacionArco res = new LoginValidacionArco();

        List<string> DatosPersonaNSS = new List<string>();

        private string m_CURP;
        /// <summary>
        /// Filled from the saved session in Setup and read by the command. The literal name passed
        /// to OnPropertyChanged must match the property, or bindings stop updating.
        /// </summary>
        public string CURP
        {
            get
            {
                return m_CURP;
            }
            set
            {
                m_CURP = value;
                OnPropertyChanged("CURP");
            }
        }

        private string m_CorreoElectronico;
        public string CorreoElectronico
        {
            get
            {
                return m_CorreoElectronico;
            }
            set
            {
                m_CorreoElectronico = value;
                OnPropertyChanged("CorreoElectronico");
            }
        }

        private bool m_IsRunning;
        /// <summary>
        /// Raises change notification the same way as the text properties, so the view can show a
        /// busy indicator.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                return m_IsRunning;
            }
            set
            {
                m_IsRunning = value;
                OnPropertyChanged("IsRunning");

            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sends the screen-entry event to the analytics service when one is registered, since the
        /// null-conditional call skips a missing service. It also reports the screen and a
        /// SelectContent event to Firebase, then builds the command.
        /// </summary>
        public LoginViolenciaFamiliarViewModel(INavigation navigation, IUserDialogs dialogs) : base(dialogs)
        {
            _navigation = navigation;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Ingreso_Servicios_Digitales_Violencia_Familiar");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Ingreso_Servicios_Digitales_Violencia_Familiar", "Page");

            var parameters = new Dictionary<string, object>()
            {
                { ParameterName.ItemId, 79 },
                { ParameterName.ItemName, "Ingreso_Servicios_Digitales_Violencia_Familiar"}
            };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            Setup(navigation);
        }

        #endregion

        /// <summary>
        /// Loads the saved AppModel and creates NextPageCommand. The prefill happens only when a
        /// model, its session and RecordarSesion are all present, so a first launch starts with
        /// empty fields.
        /// </summary>
        private void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            if (_appModel != null && _appModel.InfoSesion != null && _appModel.InfoSesion.RecordarSesion)
            {
                CURP = _appModel.InfoSesion.CURP;
                CorreoElectronico = _appModel.InfoSesion.Correo;
            }

            // The whole sign-in flow runs inside this async lambda. The model read in Setup is
            // reused, and it is changed and saved several times along the way.
            NextPageCommand = new Command(async () =>
            {
                // IsNullOrEmpty lets whitespace-only text through. This check shows a message
                // without touching the page state, so no processing state has to be undone.
                if (string.IsNullOrEmpty(CURP) ||
                   string.IsNullOrEmpty(CorreoElectronico))
                {
                    Utils.ShowMessageAsync("Verifica que la información se encuentre completa.");
                }
                else
                {
                    SetPageState(AppEnumerators.PageStateEnum.Processing);

                    // The registration check runs before any NSS lookup. A result of 1 ends the
                    // flow early.
                    int respuesta = await res.ValidaResgistroArco(CURP, CorreoElectronico);

                    if (respuesta == 1)
                    {
                        // The home page is pushed before the stack is cleared, so there is always
                        // a page to show. The return skips the final Waiting reset.
                        await navigation.PushAsync(new HomePage());
                        GarbagePageCollector.RemoveAllPages(navigation);
                        return;
                    }
                    else
                    {
                        var res_persona = await ServiceClient.GetNSSAsync(CURP, CorreoElectronico);

                        // A lookup counts as successful only when the person's status is true and
                        // no description came back. Any description, even alongside a true status,
                        // goes to the branches below.
                        if (res_persona.persona.status && string.IsNullOrEmpty(res_persona.descripcion))
                        {
                            _appModel.InfoSesion.CURP = CURP;
                            _appModel.InfoSesion.Correo = CorreoElectronico;
                            _appModel.InfoSesion.NSS = res_persona.persona.nss;
                            // Interpolation turns a null name part into empty text. For example,
                            // parts "A", "B" and null give "A B " with a trailing space.
                            _appModel.InfoSesion.PersonaNombre = $"{res_persona.persona.nombre} {res_persona.persona.primerApellido} {res_persona.persona.segundoApellido}";
                            
                            _appModel.RespuestaPersona.respuesta = new ResPersona();
                            _appModel.RespuestaPersona.respuesta.persona = res_persona.persona;

                            // Marks that the session came from the NSS lookup. The patient record
                            // is also reset to a new instance.
                            _appModel.InfoAltaCambioUMF.modoLogin = AppEnumerators.ModoLogin.ObtenConsultaNSS;
                            _appModel.paciente = new Paciente();

                            // The menu is rebuilt for a signed-in user only when an NSS came
                            // back. The model is saved both here and just below, so an empty NSS
                            // still gets persisted.
                            if (!string.IsNullOrEmpty(res_persona.persona.nss))
                            {
                                _localStorage.SaveLocalData(_appModel);
                                master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);
                            }

                            _localStorage.SaveLocalData(_appModel);
                        }
                        else if (res_persona.descripcion != null && (
                            res_persona.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP")
                            || res_persona.descripcion.ToUpper().Contains("LA PERSONA NO CUENTA CON NSS")
                            || res_persona.descripcion.Contains("The server encountered an unexpected condition which prevented it from fulfilling the request")
                            ))
                        {
                            // Three known descriptions still let the flow go on, matched
                            // upper-cased for the first two and by exact case for the third. Only
                            // the CURP and email are stored. The NSS and name stay as they were in
                            // the model.
                            _appModel.InfoSesion.CURP = CURP;
                            _appModel.InfoSesion.Correo = CorreoElectronico;
                            _localStorage.SaveLocalData(_appModel);
                        }
                        else
                        {
                            // Any other result shows the description, or a generic message when it
                            // is null. It resets the page to Waiting and returns before any record
                            // is touched on the server or locally.
                            Utils.ShowMessageAsync(res_persona.descripcion ?? "No fue posible validar tus datos. Intenta más tarde.");
                            SetPageState(AppEnumerators.PageStateEnum.Waiting);
                            return;
                        }

                        // The first entry whose curp equals the session CURP is picked, and a
                        // fresh instance is used when none matches. When the list is empty, the
                        // field keeps its current value, which on a first run is the instance
                        // created with the view model.
                        if (_appModel.InfoViolencia.Count > 0)
                        {
                            infoViolencia = _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).FirstOrDefault();

                            if (infoViolencia == null)
                            {
                                infoViolencia = new InfoViolencia();
                            }
                        }

                        PersonaVF personaVF = new PersonaVF();
                        var res_personaVF = await ServiceClient.ObtenerPersonaVF(CURP);
                        // A null message is treated as "person already exists", so the server copy
                        // is updated. Any message leads to creating a new record from the NSS
                        // lookup data.
                        if (res_personaVF.message == null)
                        {
                            PersonaVF local = new PersonaVF();
                            
                            // The server's own contact data, sex and age are sent back unchanged.
                            // Only the right-holder flag is recomputed.
                            local.curp = res_personaVF.curp;
                            local.correo = res_personaVF.correo;
                            local.nombre = res_personaVF.nombre;
                            local.telefonoCasa = res_personaVF.telefonoCasa;
                            local.telefonoCelular = res_personaVF.telefonoCelular;
                            local.observaciones = res_personaVF.observaciones;
                            local.sexo = res_personaVF.sexo;
                            local.edad = res_personaVF.edad;
                            
                            // The flag is 1 when the lookup returned a non-empty NSS and 0
                            // otherwise. The branch below applies the same rule.
                            if (res_persona.persona.nss != null && res_persona.persona.nss != string.Empty)
                            {
                                local.derechoHabiente = 1;
                            }
                            else
                            {
                                local.derechoHabiente = 0;
                            }

                            // The record returned by the server, not the local copy, is what gets
                            // stored in the InfoViolencia entry.
                            personaVF = await ServiceClient.ActualizarPersonaVF(local);
                        }
                        else
                        {
                            PersonaVF local = new PersonaVF();

                            local.curp = CURP;
                            local.correo = CorreoElectronico;
                            local.nombre = res_persona.persona.nombre + " " + res_persona.persona.primerApellido + " " + res_persona.persona.segundoApellido;
                            local.telefonoCasa = null;
                            local.telefonoCelular = null;
                            local.observaciones = null;
                            // Substring(10, 1) takes the eleventh character, so a CURP shorter
                            // than 11 characters throws ArgumentOutOfRangeException here.
                            local.sexo = CURP.Substring(10, 1);
                            // Convert.ToDateTime throws on an unparseable birth date. When the
                            // lookup gave none, the CURP holds it, as it holds the sex: yyMMdd from
                            // index 4, and at index 16 a digit for the 1900s, a letter for the 2000s.
                            local.edad = calcularEdad(string.IsNullOrEmpty(res_persona.persona.fechaNacimiento)
                                ? DateTime.ParseExact((char.IsDigit(CURP[16]) ? "19" : "20") + CURP.Substring(4, 6), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture)
                                : Convert.ToDateTime(res_persona.persona.fechaNacimiento), DateTime.Today);
                            if (res_persona.persona.nss != null && res_persona.persona.nss != string.Empty)
                            {
                                local.derechoHabiente = 1;
                            }
                            else
                            {
                                local.derechoHabiente = 0;
                            }

                            // The new record is built only from the form and the NSS lookup, with
                            // both phone numbers and the observations left null.
                            personaVF = await ServiceClient.AgregarPersonaVF(local);
                        }

                        // A null curp marks an entry not yet in the list, so it is tagged with the
                        // session CURP and appended. A matched entry is the same object as the one
                        // in the list, and the pass below writes the server record onto it and
                        // onto any other entry with that CURP.
                        if (infoViolencia.curp == null)
                        {
                            infoViolencia.curp = _appModel.InfoSesion.CURP;
                            infoViolencia.personaVF = personaVF;
                            _appModel.InfoViolencia.Add(infoViolencia);
                        }
                        else
                        {
                            infoViolencia.personaVF = personaVF;

                            // Select only runs its lambda when enumerated, so ToList is what
                            // applies the assignment. Without it, no entry would change. The same
                            // pattern appears in every pass below.
                            _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP)
                                .Select(x =>
                                {
                                    x.personaVF = infoViolencia.personaVF;
                                    return x;
                                }).ToList();
                        }

                        // The model is saved before the survey calls, so the person record
                        // persists even if those calls fail.
                        _localStorage.SaveLocalData(_appModel);

                        // With no survey on the server, the flow goes straight to the entities
                        // page.
                        bool existeEncuesta = await ServiceClient.ObtenerExisteEncuesta(CURP);

                        if (existeEncuesta)
                        {
                            InfoViolencia ultimoCuestionario = await ServiceClient.ObtenerUltimoCuestionarioVF(CURP);

                            // A missing last questionnaire, or one with a score of exactly 0,
                            // starts the user over. A null score is not equal to 0, so such a
                            // questionnaire goes to the else branch instead.
                            if (ultimoCuestionario == null || ultimoCuestionario.puntosDeteccionViolencia == 0)
                            {
                                // Each of the four questionnaires gets a new object with an empty
                                // answer list, and detection is marked incomplete.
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

                                // Each pass copies one field onto every entry whose curp matches
                                // the session CURP. Clearing idRegistroCuestionario detaches the
                                // entry from the earlier server registration.
                                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select (x =>
                                {
                                    x.idRegistroCuestionario = null;
                                    return x;
                                }).ToList();

                                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                {
                                    x.cuestionarioViolenciaPsicologica = infoViolencia.cuestionarioViolenciaPsicologica;
                                    return x;
                                }).ToList();

                                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                {
                                    x.cuestionarioViolenciaFisica = infoViolencia.cuestionarioViolenciaFisica;
                                    return x;
                                }).ToList();

                                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                {
                                    x.cuestionarioViolenciaSexual = infoViolencia.cuestionarioViolenciaSexual;
                                    return x;
                                }).ToList();

                                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                {
                                    x.cuestionarioGradoViolencia = infoViolencia.cuestionarioGradoViolencia;
                                    return x;
                                }).ToList();

                                _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                {
                                    x.cuestionarioDeteccionCompleto = infoViolencia.cuestionarioDeteccionCompleto;
                                    return x;
                                }).ToList();

                                _localStorage.SaveLocalData(_appModel);

                                await _navigation.PushAsync(new ViolenciaEntidadesPage());
                            }
                            else
                            {
                                // From here infoViolencia is the server object, not the stored
                                // entry. The stored entries get only the curp, fechaHora,
                                // idEstatus and idRegistroCuestionario fields copied across, while
                                // the location built below stays on this instance.
                                infoViolencia = ultimoCuestionario;
                                infoViolencia.ubicacion = new Ubicacion();
                                // The location is filled only when the server gave an entity. Its
                                // locality id and name go into the municipality fields, with ids
                                // turned into strings.
                                if (ultimoCuestionario?.idEntidad != null)
                                {
                                    infoViolencia.ubicacion.idEntidad = ultimoCuestionario?.idEntidad.ToString();
                                    infoViolencia.ubicacion.nombreEntidad = ultimoCuestionario?.nombreEntidad;

                                    infoViolencia.ubicacion.idMunicipio = ultimoCuestionario?.idLocalidad.ToString();
                                    infoViolencia.ubicacion.nombreMunicipio = ultimoCuestionario?.nombreLocalidad;
                                }

                                if (infoViolencia == null)
                                {
                                    _appModel.InfoViolencia.Add(infoViolencia);
                                }
                                else
                                {
                                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                        {
                                           x.curp = infoViolencia.curp;
                                            return x;
                                        }).ToList();

                                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                    {
                                        x.fechaHora = infoViolencia.fechaHora;
                                        return x;
                                    }).ToList();

                                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                    {
                                        x.idEstatus = infoViolencia.idEstatus;
                                        return x;
                                    }).ToList();

                                    _appModel.InfoViolencia.Where(x => x.curp == _appModel.InfoSesion.CURP).Select(x =>
                                    {
                                        x.idRegistroCuestionario = infoViolencia.idRegistroCuestionario;
                                        return x;
                                    }).ToList();
                                }

                                // The merged fields are saved before the page is chosen.
                                _localStorage.SaveLocalData(_appModel);

                                // Page choice: with no entity, the entities page; with status 1,
                                // the questionnaire; with status 2, the entities page for a null
                                // or 0 score and the finish page for a positive one; with status
                                // 3, the second questionnaire. Any other status pushes no page.
                                if (ultimoCuestionario?.idEntidad == null)
                                {
                                    await _navigation.PushAsync(new ViolenciaEntidadesPage());
                                }
                                else
                                {
                                    if (ultimoCuestionario?.idEstatus == 1)
                                    {
                                        await _navigation.PushAsync(new ViolenciaCuestionarioPage());
                                    }
                                    else if(ultimoCuestionario?.idEstatus == 2)
                                    {
                                        if (infoViolencia.puntosDeteccionViolencia == null || infoViolencia.puntosDeteccionViolencia == 0)
                                        {
                                            await _navigation.PushAsync(new ViolenciaEntidadesPage());
                                        }
                                        else if (infoViolencia.puntosDeteccionViolencia > 0)
                                        {
                                            await _navigation.PushAsync(new FinalizaCuestionario1Page());
                                        }
                                    }
                                    else if(ultimoCuestionario?.idEstatus == 3)
                                    {
                                        // The survey is fetched first because the second
                                        // questionnaire page takes it as a constructor argument.
                                        var res_encuesta = await ServiceClient.ObtenerEncuestaViolencia();

                                        await _navigation.PushAsync(new ViolenciaCuestionario2Page(res_encuesta));
                                    }
                                }

                            }
                        }
                        else
                        {
                            await _navigation.PushAsync(new ViolenciaEntidadesPage());
                        }
                    }

                    // Reached after every path that passes the field check, except the home-page
                    // and failure paths, which return earlier.
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });

        }

        /// <summary>
        /// Counts whole years between the two dates, lowering the year difference when this year's
        /// birthday is still ahead. For example, born 2000-08-20 with hoy 2024-05-10 gives 24, and
        /// since the month difference is -3 the result is 23. Born 2000-05-15 with hoy 2024-05-10
        /// gives the same month with an earlier day, so again 23. The result is also stored in the
        /// edad field and, as text, in App.edad.
        /// </summary>
        private int calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int edad = hoy.Year - fnacimiento.Year;

            int meses = hoy.Month - fnacimiento.Month;  
            if (meses < 0 || (meses == 0 && hoy.Day < fnacimiento.Day))  
            {  
                edad--;  
            }  
               
            // The month difference is wrapped into the range 0 to 11. For the first example, -3
            // becomes 9, then 8 because day 10 comes before day 20, and 8 % 12 is 8.
            meses = 12 + meses;  
            if (hoy.Day < fnacimiento.Day)  
            {  
                meses--;  
            }  
  
            meses = meses % 12;

            this.edad = edad;

            App.edad = edad.ToString();

            return edad;
        }

    }
}
