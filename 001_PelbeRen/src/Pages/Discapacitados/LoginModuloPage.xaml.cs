/*
 * Handles sign-in for the disability module by reading a CURP and email from the shared
 * App.censoDiscapacidadViewModel and checking them with a registration query. A result code of 1
 * opens the home page, and 0 starts an NSS service lookup. That lookup either opens
 * InicioRegistroPage with session data filled in, falls back to a RENAPO lookup by CURP, or shows
 * an alert. The view model is both the page's BindingContext and the place results are written for
 * later pages. The locally stored AppModel is read on each click and saved back only when the NSS
 * lookup succeeds with a person.
 */
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using PelbeRen.DataServices;
using System.Threading.Tasks;
using PelbeRen.Model.Discapacitados;
using PelbeRen.Classes;
using Plugin.FirebaseAnalytics;

namespace PelbeRen.Pages.Discapacitados
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginModuloPage : ContentPage
    {

        private readonly int Tamanio_Nss_Servicio = 10;
        /// <summary>
        /// Cast from the application's main page when the page is constructed, so constructing it
        /// throws if MainPage is not a MasterPage; it is used later to rebuild the side menu.
        /// </summary>
        public MasterPage master = (MasterPage)Xamarin.Forms.Application.Current.MainPage;
        /// <summary>
        /// Both fields are assigned on each button click rather than in the constructor, so they
        /// hold whatever local storage returned at the latest click.
        /// </summary>
        ILocalStorage _localStorage;
        AppModel _appModel;

        /// <summary>
        /// One validator instance is created per page and reused for every click.
        /// </summary>
        LoginValidacionArco res = new LoginValidacionArco();

        public LoginModuloPage()
        {
            InitializeComponent();

            // The null-conditional call skips this event when no IAnalyticsService implementation
            // is registered, while the Firebase event below is always sent.
            Xamarin.Forms.DependencyService.Get<IAnalyticsService>()?.LogEvent(
            "Discapacidad_Login"
            );

            var parameters = new Dictionary<string, object>
            {
                [ParameterName.ItemId] = 102,
                [ParameterName.ItemName] = "Discapacidad_Login"
            };

            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            // The click handler reads the CURP and email from this same view model, not from the
            // entry controls, so the values come through it.
            BindingContext = App.censoDiscapacidadViewModel;

        }

        async void IniciarButton_Clicked(object sender, EventArgs e)
        {
            string curp = App.censoDiscapacidadViewModel.CurpUsuarioSesion;
            string correo = App.censoDiscapacidadViewModel.EmailUsuarioSesion;

            _localStorage = Xamarin.Forms.DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            // Shows the busy indicator and locks the button and both entries; the branches below
            // that alert or push InicioRegistroPage restore these five properties.
            actIniciar.IsVisible = true;
            actIniciar.IsRunning = true;
            btnIniciar.IsEnabled = false;
            entryCURP.IsEnabled = false;
            entryCorreo.IsEnabled = false;
            
            // An empty or null CURP or email stops here with an alert, before any service call.
            if (string.IsNullOrEmpty(curp) || string.IsNullOrEmpty(correo))
            {
                await DisplayAlert("DRARONO Digital", "Verifica que la información se encuentre completa.", "Aceptar");
                actIniciar.IsVisible = false;
                actIniciar.IsRunning = false;
                btnIniciar.IsEnabled = true;
                entryCURP.IsEnabled = true;
                entryCorreo.IsEnabled = true;
            }
            else
            {
                // Only codes 1 and 0 are handled below.
                int Codigo = await res.ValidaResgistroArco(curp, correo);

                if (Codigo == 1)
                {
                    await Navigation.PushAsync(new HomePage());
                    // Called after the push, so the new HomePage is already on the navigation
                    // stack when the helper runs.
                    GarbagePageCollector.RemoveAllPages(Navigation);
                }
                else if (Codigo == 0)
                {
                    ServicioNSS serviciosNSS = await ObtenerNSS(curp, correo);

                    // A FAIL status can still carry a person; in that case registration continues
                    // without an NSS.
                    if (serviciosNSS.respuesta.estatus == "FAIL")
                    {
                        if (serviciosNSS.respuesta.persona != null)
                        {
                            // The display name is the three name parts joined by single spaces,
                            // e.g. "Ana", "Ruiz", "Paz" gives "Ana Ruiz Paz".
                            App.censoDiscapacidadViewModel.NombreUsuarioSesion = serviciosNSS.respuesta.persona.nombre + " " + serviciosNSS.respuesta.persona.primerApellido + " " + serviciosNSS.respuesta.persona.segundoApellido;
                            App.censoDiscapacidadViewModel.NSS = string.Empty;
                            App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                            App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;
                            App.censoDiscapacidadViewModel.FechaNacimiento = serviciosNSS.respuesta.persona.fechaNacimiento;
                            await Navigation.PushAsync(new InicioRegistroPage());
                            actIniciar.IsVisible = false;
                            actIniciar.IsRunning = false;
                            btnIniciar.IsEnabled = true;
                            entryCURP.IsEnabled = true;
                            entryCorreo.IsEnabled = true;
                        }
                        else
                        {
                            App.censoDiscapacidadViewModel.NSS = string.Empty;
                           
                            // The description is upper-cased before the match, so the phrase is
                            // found regardless of the service's casing; only this message triggers
                            // the RENAPO fallback.
                            if (serviciosNSS.respuesta.descripcion.ToUpper().Contains("LOS DATOS REGISTRADOS EN EL DRARONO ASOCIADOS A LA CURP"))
                            {
                                Renapo renapo = null;

                                // The using block disposes the data service as soon as the RENAPO
                                // response is received.
                                using (ServicioNSSDataService dataService = new ServicioNSSDataService())
                                {
                                    renapo = await dataService.GetRenapo(curp);
                                }

                                // On OK the full RENAPO result is kept in the view model, and the
                                // person's data stands in for the missing NSS record.
                                if (renapo.estatus == "OK")
                                {
                                    App.censoDiscapacidadViewModel.Renapo = renapo;
                                    App.censoDiscapacidadViewModel.NombreUsuarioSesion = renapo.persona.nombre + " " + renapo.persona.primerApellido + " " + renapo.persona.segundoApellido;
                                    App.censoDiscapacidadViewModel.NSS = string.Empty;
                                    App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                                    App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;
                                    App.censoDiscapacidadViewModel.FechaNacimiento = renapo.persona.fechaNacimiento;
                                    await Navigation.PushAsync(new InicioRegistroPage(), true);
                                    actIniciar.IsVisible = false;
                                    actIniciar.IsRunning = false;
                                    btnIniciar.IsEnabled = true;
                                    entryCURP.IsEnabled = true;
                                    entryCorreo.IsEnabled = true;
                                    
                                }
                                else
                                {
                                    // The service's own description is preferred; the fixed
                                    // message is shown only when it is null or empty.
                                    if (!string.IsNullOrEmpty(renapo.descripcion))
                                    {
                                        await DisplayAlert("DRARONO Digital", renapo.descripcion, "Aceptar");
                                        actIniciar.IsVisible = false;
                                        actIniciar.IsRunning = false;
                                        btnIniciar.IsEnabled = true;
                                        entryCURP.IsEnabled = true;
                                        entryCorreo.IsEnabled = true;
                                    }
                                    else
                                    {
                                        await DisplayAlert("DRARONO Digital", "LA CURP NO SE ENCUENTRA EN LA BASE DE DATOS", "Aceptar");
                                        actIniciar.IsVisible = false;
                                        actIniciar.IsRunning = false;
                                        btnIniciar.IsEnabled = true;
                                        entryCURP.IsEnabled = true;
                                        entryCorreo.IsEnabled = true;
                                    }
                                }
                            }
                            else
                            {
                                // Any other FAIL description is shown to the user unchanged.
                                await DisplayAlert("DRARONO Digital", serviciosNSS.respuesta.descripcion, "Aceptar");
                                actIniciar.IsVisible = false;
                                actIniciar.IsRunning = false;
                                btnIniciar.IsEnabled = true;
                                entryCURP.IsEnabled = true;
                                entryCorreo.IsEnabled = true;
                            }
                        }
                    }
                    else if (serviciosNSS.respuesta.persona != null)
                    {
                        // This is the only branch that writes to local storage, and the only one
                        // that stores an NSS.
                        App.censoDiscapacidadViewModel.NoExisteSesionUsuario = false;
                        App.censoDiscapacidadViewModel.ExisteSesionUsuario = true;

                        _appModel.InfoSesion.NSS = serviciosNSS.respuesta.persona.nss;
                        _appModel.InfoSesion.CURP = curp;
                        _appModel.InfoSesion.Correo = correo;
                        // A fresh RespuestaPersona chain replaces any stored one, copying just
                        // these six person fields from the NSS response.
                        _appModel.RespuestaPersona = new RespuestaPersona();
                        _appModel.RespuestaPersona.respuesta = new ResPersona();
                        _appModel.RespuestaPersona.respuesta.persona = new Persona();
                        _appModel.RespuestaPersona.respuesta.persona.fechaNacimiento = serviciosNSS.respuesta.persona.fechaNacimiento;
                        _appModel.RespuestaPersona.respuesta.persona.nombre = serviciosNSS.respuesta.persona.nombre;
                        _appModel.RespuestaPersona.respuesta.persona.nss = serviciosNSS.respuesta.persona.nss;
                        _appModel.RespuestaPersona.respuesta.persona.primerApellido = serviciosNSS.respuesta.persona.primerApellido;
                        _appModel.RespuestaPersona.respuesta.persona.segundoApellido = serviciosNSS.respuesta.persona.segundoApellido;
                        _appModel.RespuestaPersona.respuesta.persona.sexo = serviciosNSS.respuesta.persona.sexo;
                        App.censoDiscapacidadViewModel.FechaNacimiento = serviciosNSS.respuesta.persona.fechaNacimiento;

                        // A second query by CURP supplies the phone number.
                        ValidaResgistro responseData = await ServiceClient.ValidaResgistro(curp);

                        // A missing or empty phone number is stored as an empty string, so numTel
                        // is never left null by this branch.
                        if (!string.IsNullOrEmpty(responseData.numTelefono))
                        {
                            _appModel.InfoSesion.numTel = responseData.numTelefono;
                        }
                        else
                        {
                            _appModel.InfoSesion.numTel = "";
                        }

                        // Saved before the menu is rebuilt and before navigating, so the new page
                        // reads the updated session.
                        _localStorage.SaveLocalData(_appModel);

                        // The menu is rebuilt with true, replacing its items on the master page
                        // captured at construction.
                        master.menuPage.Menu.ItemsSource = new Classes.Menu.MenuListData(true);
                        // The view model gets the trimmed NSS, while InfoSesion and
                        // RespuestaPersona keep the value exactly as the service returned it.
                        App.censoDiscapacidadViewModel.NSS = serviciosNSS.respuesta.persona.nss.Trim();
                        App.censoDiscapacidadViewModel.FechaNacimiento = serviciosNSS.respuesta.persona.fechaNacimiento;
                        App.censoDiscapacidadViewModel.NombreUsuarioSesion = serviciosNSS.respuesta.persona.nombre + " " + serviciosNSS.respuesta.persona.primerApellido + " " + serviciosNSS.respuesta.persona.segundoApellido;
                        await Navigation.PushAsync(new InicioRegistroPage());
                        actIniciar.IsVisible = false;
                        actIniciar.IsRunning = false;
                        btnIniciar.IsEnabled = true;
                        entryCURP.IsEnabled = true;
                        entryCorreo.IsEnabled = true;
                    }
                    else
                    {
                        // Reached when the status is not FAIL but no person came back.
                        await DisplayAlert("DRARONO Digital", "La CURP ingresada no pudo ser localizada", "Aceptar");
                        actIniciar.IsVisible = false;
                        actIniciar.IsRunning = false;
                        btnIniciar.IsEnabled = true;
                        entryCURP.IsEnabled = true;
                        entryCorreo.IsEnabled = true;
                    }
                }
            }

        }

        /// <summary>
        /// Wraps GetNSS in a using block so the data service is disposed after the single call, and
        /// returns the response as received.
        /// </summary>
        private async Task<ServicioNSS> ObtenerNSS(string curp, string correo)
        {
            ServicioNSS servicioResp = null;

            using (ServicioNSSDataService dataService = new ServicioNSSDataService())
            {
                servicioResp = await dataService.GetNSS(curp, correo);
            }

            return servicioResp;
        }
    }
}
