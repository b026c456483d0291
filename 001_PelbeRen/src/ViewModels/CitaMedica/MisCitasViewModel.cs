/*
 * Shows the user's medical appointments, either fetched from the appointments service or rebuilt
 * from the copy kept in the stored AppModel. Both constructors log analytics, call Setup and then
 * create the commands. Setup loads the model, marks the page busy and starts LLenarLista before
 * any command is assigned. After a successful fetch the list is saved, the page stack is cleared
 * and a new MisCitasPage is pushed with actualizar false. The remaining commands open one
 * appointment's details, restart the appointments flow, or clear the stored validity for NSS-only
 * sessions.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Classes.Menu;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CitaMedica
{
    public class MisCitasViewModel : ObservableObject
    {
        ILocalStorage _localStorage;
        INavigation _navigation;
        AppModel _appModel;
        List<MisCitasItem> m_listCitas;
        private bool _listVisible;

        public bool ListVisible { get { return _listVisible; } set { _listVisible = value; OnPropertyChanged("ListVisible"); } }
        public List<MisCitasItem> listCitas { get { return m_listCitas; } set { m_listCitas = value; OnPropertyChanged("listCitas"); } }

        public ICommand CitasPageCommand { get; set; }
        public ICommand ObtenerCitasCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        public ICommand CerrarCommand { get; set; }
        public ICommand LLenarListaCommand { get; set; }

        /// <summary>
        /// Chooses the code sent to the appointments service, "1" when true and "2" when false, and
        /// is passed on to the details page.
        /// </summary>
        public bool Titular;
        /// <summary>
        /// When true, LLenarLista always calls the service instead of using the stored list.
        /// </summary>
        public bool Actualizar;
        /// <summary>
        /// Fallback email, used only when the stored session has none; the first constructor never
        /// sets it.
        /// </summary>
        public string Correo;

        /// <summary>
        /// Logs the screen to both analytics channels with item id 63, then loads; the commands are
        /// created after Setup, so the list load it starts cannot rely on them.
        /// </summary>
        public MisCitasViewModel(INavigation navigation, bool titular, bool actualizar, AppEnumerators.ModoLogin modo)
        {
            _navigation = navigation;
            Titular = titular;
            Actualizar = actualizar;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Lista_Mis_Cita");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Lista_Mis_Citas", "Page");

            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 63 },
                { ParameterName.ItemName, "Lista_Mis_Citas" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // The parameter must be a MisCitasItem or null: null is ignored and any other type
            // throws on the cast.
            CitasPageCommand = new Command(async (obj) =>
            {

                MisCitasItem cita = (MisCitasItem)obj;
                if (cita != null)
                {
                    await _navigation.PushAsync(new ResultadoMisCitas(cita, Titular,modo));
                }
                ;
            });

            // Resets the reload counter and saves it. With no beneficiaries it skips
            // ObtenerCitasPage and opens a refreshed list directly, with titular and actualizar
            // both true.
            ObtenerCitasCommand = new Command(async (obj) =>
            {
                _appModel.EsVigente.recargas = 0;
                _localStorage.SaveLocalData(_appModel);

                if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                {
                    await _navigation.PushAsync(new MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, true, _appModel.InfoSesion.Correo));
                }
                else
                {
                    await _navigation.PushAsync(new ObtenerCitasPage(AppEnumerators.ModoLogin.MisCitas));
                }
            });

            // Only the MisCitasNSS mode replaces the stored validity with an empty response
            // holding an empty Validity; other modes keep it unchanged.
            CerrarCommand = new Command((obj) =>
            {
                if (modo == AppEnumerators.ModoLogin.MisCitasNSS)
                {
                    _appModel.EsVigente = new Entities.RespuestaValidity();
                    _appModel.EsVigente.respuesta = new Entities.Validity();
                    _localStorage.SaveLocalData(_appModel);
                }
                
            });
            LLenarListaCommand = new Command(LLenarLista);
        }

        /// <summary>
        /// Same wiring as the first constructor, but correo is stored before Setup because
        /// LLenarLista reads Correo before its first await. Only the injected analytics event is
        /// logged here.
        /// </summary>
        public MisCitasViewModel(INavigation navigation, bool titular, bool actualizar, string correo, AppEnumerators.ModoLogin modo)
        {
            _navigation = navigation;
            Titular = titular;
            Actualizar = actualizar;
            Correo = correo;

            DependencyService.Get<IAnalyticsService>()?.LogEvent("Lista Mis Cita");
            Setup(navigation);

            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            CitasPageCommand = new Command(async (obj) =>
            {

                MisCitasItem cita = (MisCitasItem)obj;
                if (cita != null)
                {
                    await _navigation.PushAsync(new ResultadoMisCitas(cita, Titular,modo));
                }
                ;
            });

            ObtenerCitasCommand = new Command(async (obj) =>
            {
                _appModel.EsVigente.recargas = 0;
                _localStorage.SaveLocalData(_appModel);

                if (_appModel.EsVigente.beneficiarios == null || _appModel.EsVigente.beneficiarios.Count == 0)
                {
                    await _navigation.PushAsync(new MisCitasPage(AppEnumerators.ModoLogin.MisCitas, true, true, _appModel.InfoSesion.Correo));
                }
                else
                {
                    await _navigation.PushAsync(new ObtenerCitasPage(AppEnumerators.ModoLogin.MisCitas));
                }
            });

            CerrarCommand = new Command((obj) =>
            {
                if(modo == AppEnumerators.ModoLogin.MisCitasNSS)
                {
                    _appModel.EsVigente = new Entities.RespuestaValidity();
                    _appModel.EsVigente.respuesta = new Entities.Validity();
                    _localStorage.SaveLocalData(_appModel);
                }
            });
            LLenarListaCommand = new Command(LLenarLista);
        }

        /// <summary>
        /// The busy state set here is cleared by LLenarLista only when it finishes without an
        /// exception.
        /// </summary>
        void Setup(INavigation navigation)
        {
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            _navigation = navigation;
            
            SetPageState(AppEnumerators.PageStateEnum.Processing);

            LLenarLista();
        }

        /// <summary>
        /// Builds listCitas from a fresh service call when Actualizar is true or the stored list is
        /// null or empty, otherwise from the stored misCitas. The NSS sent comes from the session,
        /// or from EsVigente when the session has none, cut to its first 10 characters. Being async
        /// void, it returns to its caller at the first await, and its errors reach only the catch
        /// below.
        /// </summary>
        public async void LLenarLista()
        {
            try
            {
                string titular = string.Empty;
                if (Titular)
                {
                    titular = "1";
                }
                else
                {
                    titular = "2";
                }

                // Assigning a new instance raises a change notification; items added to it
                // afterwards raise none.
                listCitas = new List<MisCitasItem>();
                string mail = "";
                if (_appModel.InfoSesion.Correo == null)
                {
                    mail = Correo;
                }
                else
                {
                    mail = _appModel.InfoSesion.Correo;
                }
                if (Actualizar || _appModel.misCitas.listaDisponibles == null || _appModel.misCitas.listaDisponibles.Count == 0)
                {
                    string nss = "";
                    if(_appModel.InfoSesion.NSS == null)
                    {
                        nss = _appModel.EsVigente.Nss;
                    }
                    else
                    {
                        nss = _appModel.InfoSesion.NSS;
                    }
                    Citas citas = await ServiceClient.CitasAsync(nss.Substring(0, 10), titular);
                    if (citas.status == true)
                    {
                        // The reply replaces the stored appointments and is stamped with today's
                        // date as dd/MM/yyyy, which the stored-list branch later shows to the
                        // user.
                        _appModel.misCitas = citas;
                        _appModel.misCitas.fechaupdt = DateTime.Today.ToString("dd/MM/yyyy");
                        _localStorage.SaveLocalData(_appModel);

                        // Sorts by appointment date parsed with es-MX culture, which reads dates
                        // day first; an unparsable fechaCita throws and ends in the catch.
                        citas.listaDisponibles = citas.listaDisponibles.OrderBy(y => Convert.ToDateTime(y.fechaCita, new CultureInfo("es-MX"))).ToList();
                        foreach (MisCitas cita in citas.listaDisponibles)
                        {
                            DateTime cel = Convert.ToDateTime(cita.fechaCita, new CultureInfo("es-MX"));
                            // The month label uses the current culture rather than es-MX, then is
                            // upper-cased.
                            string month = cel.ToString("MMM").ToUpper();
                            string hora = cel.ToString("HH:mm");
                            // Each appointment becomes one display item with labelled texts and
                            // any Estomatología in modulo shown as Dental; the session NSS given
                            // here is overwritten on the next line with the one from EsVigente,
                            // while the stored-list branch keeps it.
                            MisCitasItem citaitem = new MisCitasItem(cita.nombre + " " + cita.paterno + " " + cita.materno, "Horario: " + hora + " horas", "Consultorio/Módulo: " + cita.consultorio, "Unidad: " + cita.unidad, "Fecha: " + cel.ToString("dd/MM/yyyy"), month, _appModel.InfoSesion.NSS, cita.idCIta, cita.presupuestal, cita.sPac, cita.nombre, cita.paterno, cita.materno, mail, cita.modulo.Replace("Estomatología", "Dental"));

                            citaitem.NSS = _appModel.EsVigente.Nss;
                            listCitas.Add(citaitem);
                        }
                        if (!string.IsNullOrEmpty(_appModel.InfoSesion.NSS))
                        {
                            ((MasterPage)App.Current.MainPage).menuPage.Menu.ItemsSource = new MenuListData(true);
                        }
                        ListVisible = true;
                        // recargas is set to 1 after a successful fetch; ObtenerCitasCommand sets
                        // it back to 0.
                        _appModel.EsVigente.recargas = 1;
                        _localStorage.SaveLocalData(_appModel);
                        // The stack is cleared and a fresh MisCitasPage is pushed with actualizar
                        // false, so that page does not fetch again as long as the stored list is
                        // non-empty.
                        GarbagePageCollector.RemoveAllPages(_navigation);
                        await _navigation.PushAsync(new MisCitasPage(AppEnumerators.ModoLogin.MisCitas, Titular, false, _appModel.InfoSesion.Correo));
                    }
                    else
                    {
                        // A failed reply shows the service's error text, or a generic one when it
                        // has none, and sends the user to ObtenerCitasPage.
                        if (string.IsNullOrEmpty(citas.mensajeError))
                        {
                            Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");

                        }
                        else
                        {
                            Utils.ShowMessageAsync(citas.mensajeError);
                        }
                        await _navigation.PushAsync(new ObtenerCitasPage(AppEnumerators.ModoLogin.MisCitas));
                    }
                }
                else
                {
                    // The stored list is sorted again before display, so the order shown does not
                    // depend on how it was saved.
                    _appModel.misCitas.listaDisponibles = _appModel.misCitas.listaDisponibles.OrderBy(y => Convert.ToDateTime(y.fechaCita, new CultureInfo("es-MX"))).ToList();
                    foreach (MisCitas cita in _appModel.misCitas.listaDisponibles)
                    {
                        DateTime cel = Convert.ToDateTime(cita.fechaCita, new CultureInfo("es-MX"));
                        string month = cel.ToString("MMM").ToUpper();
                        string hora = cel.ToString("HH:mm");
                        MisCitasItem citaitem = new MisCitasItem(cita.nombre + " " + cita.paterno + " " + cita.materno, "Horario: " + hora + " horas", "Consultorio/Módulo: " + cita.consultorio, "Unidad: " + cita.unidad, "Fecha: " + cel.ToString("dd/MM/yyyy"), month, _appModel.InfoSesion.NSS, cita.idCIta, cita.presupuestal, cita.sPac, cita.nombre, cita.paterno, cita.materno, mail, cita.modulo.Replace("Estomatología", "Dental"));

                        listCitas.Add(citaitem);
                    }
                    // fechaupdt is written as dd/MM/yyyy, exactly 10 characters, so Substring(0,
                    // 10) shows the whole date; a shorter stored value would throw.
                    Utils.ShowMessageAsync("Tu útlima consulta fue el " + _appModel.misCitas.fechaupdt.Substring(0, 10) + ", si has realizado algún movimiento toca el botón actualizar.");
                    ListVisible = true;
                }
                SetPageState(AppEnumerators.PageStateEnum.Waiting);
            }
            catch (Exception)
            {
                // Any failure, including a bad date or a missing session or NSS, only shows a
                // message; the page state is not reset here.
                Utils.ShowMessageAsync("El servidor esta tardando más de lo normal. Intenta más tarde.");
            }
        }

        public async void Prueba()
        {
            await _navigation.PopModalAsync();
        }
    }
}
