using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using Plugin.FirebaseAnalytics;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.CHKTFase4
{
    /// <summary>
    /// View model for the result message screen: shows the patient's full name and, on Continuar,
    /// asks the server whether the results e-mail still has to be sent.
    /// </summary>
    public class MensajesResultadoViewModel : ObservableObject
    {
        INavigation inavigation;

        /// <summary>
        /// Declaración para ser inyectadas en cada despliegue de página a través de 'Constructor Injection'. 
        /// El 'Command Pattern' en MVVM permite la interacción de las VISTAS con los Métodos asíncronos 
        /// declarados en sus clases 'Vista' sin la necesidad de declarar una función directamente en el código del VM. 
        /// Favoreciendo las agrupaciones de datos dentro de los viewmodels Utilizando siempre las 'Clases' 
        /// para facilidar esta operación.
        /// </summary>
        public ICommand HomePageCommand { get; set; }
        public ICommand ContinuarCommand { set; get; }

        private string _txtMensaje = "";
        private string _txtTitulo = "";

        ILocalStorage _localStorage;
        AppModel _appModel;

        /// <summary>
        /// Constructor de la clase que incluye referencia implícita a  'INavigation'. (Un objeto de la clase 'Xamarin').
        /// En el 'Constructor' se incializan las variables que sirven como objetos,y que realmetne desencadenan
        /// El 'code behind'
        /// </summary>
        public MensajesResultadoViewModel(INavigation navigation)
        {
            try
            {
                // Each screen logs itself twice, once through the platform analytics service
                // (skipped when none is registered) and once through Firebase with a fixed item
                // id.
                DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_F4_Mensaje_Resultado");
                CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_F4_Mensaje_Resultado", "Page");
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { ParameterName.ItemId, 56 },
                    { ParameterName.ItemName, "CHKT_F4_Mensaje_Resultado" }
                   
                };
                CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

                // Setup must run before the commands are built, because their lambdas read
                // inavigation and _appModel at run time.
                Setup(navigation);

                HomePageCommand = new Command(async () =>
                {
                    await inavigation.PushAsync(new HomePage());
                    // The home page is pushed first and the stack cleared afterwards, so the
                    // navigation stack never goes empty while the page change is in progress.
                    GarbagePageCollector.RemoveAllPages(navigation);
                });

                ContinuarCommand = new Command(async () =>
                {

                    SetPageState(AppEnumerators.PageStateEnum.Processing);

                    // An empty or null fecEnvioCorreo means the e-mail has never been sent, so "1"
                    // asks the server to send it now; any stored date gives "0".
                    if (string.IsNullOrEmpty(_appModel.pacienteCHKT.paciente.fecEnvioCorreo))
                    {
                        _appModel.pacienteCHKT.enviarCorreo = "1";
                    }
                    else
                    {
                        _appModel.pacienteCHKT.enviarCorreo = "0";
                    }


                    // The patient object returned by the server replaces the local one and is
                    // saved at once, so the flag checked below is the server's value, not the one
                    // just set.
                    PacienteChkt pacienteCHKT = await ServiceClient.ChktNavegacion(_appModel.pacienteCHKT);
                    if (pacienteCHKT?.paciente == null)
                    {
                        SetPageState(AppEnumerators.PageStateEnum.Waiting);
                        return;
                    }
                    _appModel.pacienteCHKT= pacienteCHKT;
                    _localStorage.SaveLocalData(_appModel);

                    if (_appModel.pacienteCHKT.enviarCorreo == "1")
                    {
                        // Not awaited: the message is shown while navigation continues.
                        Utils.ShowMessageAsync("Tus resultados ya fueron enviados a tu correo electrónico.");
                    }

                    // The next page is chosen by NavegacionCHKT from the saved state, so it must
                    // be read after SaveLocalData.
                    var page = Classes.CHKTFase4.NavegacionCHKT.Navegacion();
                    await inavigation.PushAsync(page);

                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                });
            }
            catch (Exception ex)
            {
                string mensaje = ex.Message;
            }

        }

        /// <summary>
        /// Método que carga todos los objetos estáticos para poder 
        /// 'Desencadenar' la inicialización por si mismos tanto de los páneles de la 'Vista' 
        /// Como de los objetos de la clase 'Navegación' del ViewModel 
        /// </summary>
        /// <param name="navigation">Parámetro de Navegación Objeto de la clase 'INavigation'</param>
        private void Setup(INavigation navigation)
        {
            _localStorage = Xamarin.Forms.DependencyService.Get<ILocalStorage>();

            _appModel = _localStorage.ReadLocalData();
            this.inavigation = navigation;
            // Full name is built as first name, paternal surname, maternal surname, separated by
            // single spaces; a null part just leaves an empty gap.
            txtTitulo = _appModel.pacienteCHKT.paciente.nomNombre + " " +
                        _appModel.pacienteCHKT.paciente.refApellidoPaterno + " " +
                        _appModel.pacienteCHKT.paciente.refApellidoMaterno;

        }

        /// <summary>
        /// Métodos que inicializan los objetos de propiedadas de la clase ya sean cajas de 
        /// texto,cuadros de contraseñas, imágenes etc..
        /// </summary>

        public string txtMensaje
        {
            get { return _txtMensaje; }
            set
            {
                _txtMensaje = value;
                OnPropertyChanged("txtMensaje");
            }
        }

        public string txtTitulo
        {
            get { return _txtTitulo; }
            set
            {
                _txtTitulo = value;
                OnPropertyChanged("txtTitulo");
            }
        }
    }
}
