/*
 * Holds two search screens for medical units: one searches by postal code, the other by a name
 * typed by the user. Each view model logs analytics on creation, reads the stored AppModel, and
 * exposes a home command plus a search command tied to its input property. A search validates the
 * text, sets the page to Processing and calls ServiceClient.GetUMFCodigoPostal with that text. A
 * successful response pushes ResultadosConsultaUMFPage with the returned data; any other outcome
 * shows a message. Each path that set Processing, including the exception path, returns the page
 * to Waiting.
 */
using System;
using System.Collections.Generic;
using PelbeRen.Interfaces;
using System.Windows.Input;
using Plugin.FirebaseAnalytics;
using PelbeRen.Classes;
using PelbeRen.Entities;
using Xamarin.Forms;

namespace PelbeRen.ViewModels.ConsultaInmueblesCP
{
    public class ConsultarInmueblesCPViewModel : ObservableObject
    {
        #region Atributos
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        /// <summary>
        /// Backing field for IsRunning. Nothing in this class sets it, so it changes only through
        /// the public setter.
        /// </summary>
        private Boolean m_IsRunning;
        #endregion

        #region Propiedades
        public ICommand VerificaCommand { get; set; }
        
        public ICommand HomePageCommand { get; set; }
        /// <summary>
        /// Starts as String.Empty, so Trim and Length in the validation have a value to work on
        /// before any input is set.
        /// </summary>
        string m_CodigoPostal = String.Empty;
        RespuestaUMF _respuestaInmueble = new RespuestaUMF();

        #endregion
        #region Constructor

        public ConsultarInmueblesCPViewModel(INavigation navigation)
        {
            // The injected analytics service is optional because of the null-conditional call. The
            // Firebase calls below are made unconditionally.
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Consulta_de_Imuebles_por_CP");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Consulta_de_Imuebles_por_CP", "Page");
            // The item id and name go to the SelectContent event as they stand.
            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 66 },
                { ParameterName.ItemName, "Consulta_de_Imuebles_por_CP" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            this.Setup(navigation);
        }

    #endregion

        #region Métodos
        private void Setup(INavigation navigation)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // The command parameter b is not read; the search uses CodigoPostal.
            VerificaCommand = new Command(async (b) =>
            {
                try
                {
                    // The length test uses the untrimmed text. "1234" fails on length, "12.45"
                    // fails because of its dot, and "00000" fails its own test.
                    if (string.IsNullOrEmpty(CodigoPostal.Trim()) || CodigoPostal.Length < 5 || CodigoPostal.Contains(".") || CodigoPostal == "00000")
                    {
                        Utils.ShowMessageAsync("Ingresa un código postal válido.");
                        return;
                    }

                    // Processing is set only after validation, so the early return above needs no
                    // state reset.
                    SetPageState(AppEnumerators.PageStateEnum.Processing);

                    if (CodigoPostal != String.Empty)
                    {
                        var respuesta = await ServiceClient.GetUMFCodigoPostal(CodigoPostal);
                        // A null response shows "error critico". A response with status false
                        // shows the descripcion carried in its respuesta.
                        if (respuesta != null && respuesta.status)
                        {
                            // The push is awaited, so Waiting below is set only after the results
                            // page is on the stack.
                            await _navigation.PushAsync(new Pages.ConsultaInmueblesCP.ResultadosConsultaUMFPage(respuesta.respuesta));
                        }
                        else
                        {
                            Utils.ShowMessageAsync(respuesta == null ? "error critico" : respuesta.respuesta.descripcion);
                        }

                    }
                    else
                    {
                        Utils.ShowMessageAsync("Es necesario capturar un código postal.");
                    }
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                catch (Exception ex)
                {
                    // Any exception, from the request or from the push, lands here. The message
                    // names a slow server whatever the cause.
                    string error = ex.Message;
                    Utils.ShowMessage("El servidor esta tardando más de lo normal. Intenta más tarde.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
        }



        public string CodigoPostal
        {
            get
            {
                return m_CodigoPostal;
            }

            set
            {
                m_CodigoPostal = value;
                // Raising CodigoPostal lets bound views pick up a value set from code.
                OnPropertyChanged("CodigoPostal");
            }
        }


        public Boolean IsRunning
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
    }

    /// <summary>
    /// Follows the same flow as the postal-code search, driven by NombreInmueble with a looser
    /// validation.
    /// </summary>
    public class ConsultarInmueblesNombreViewModel : ObservableObject
    {
        #region Atributos
        private INavigation _navigation;
        private ILocalStorage _localStorage;
        private AppModel _appModel;
        private Boolean m_IsRunning;
        #endregion

        #region Propiedades
        public ICommand HomePageCommand { get; set; }
        public ICommand BuscarCommand { get; set; }
        string m_nombreInmueble = String.Empty;
        RespuestaUMF _respuestaInmueble = new RespuestaUMF();

        #endregion
        #region Constructor

        public ConsultarInmueblesNombreViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Consultar_Inmuebles_por_Nombre");

            CrossFirebaseAnalytics.Current.SetCurrentScreen("Consultar_Inmuebles_por_Nombre", "Page");
            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 67 },
                { ParameterName.ItemName, "Consulta_de_Imuebles_por_Nombre" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            this.Setup(navigation);
        }

    #endregion

        #region Métodos
        private void Setup(INavigation navigation)
        {
            _navigation = navigation;

            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new Pages.HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            // A failed call is caught below and returns the page to Waiting.
            BuscarCommand = new Command(async (b) =>
            {
                try
                {
                    // There is no trim and no all-zero check here. Any text of five or more
                    // characters without a dot passes, including five spaces.
                    if (NombreInmueble.Length < 5 || NombreInmueble.Contains("."))
                    {
                        Utils.ShowMessageAsync("Ingresa un inmueble válido.");
                        return;
                    }

                    SetPageState(AppEnumerators.PageStateEnum.Processing);

                    if (NombreInmueble != String.Empty)
                    {
                        // Sends NombreInmueble to ServiceClient.GetUMFCodigoPostal. On success it
                        // opens the same result page as the postal-code search, and on failure it
                        // shows the same error texts.
                        var respuesta = await ServiceClient.GetUMFCodigoPostal(NombreInmueble);
                        if (respuesta != null && respuesta.status)
                        {
                            await _navigation.PushAsync(new Pages.ConsultaInmueblesCP.ResultadosConsultaUMFPage(respuesta.respuesta));
                        }
                        else
                        {
                            Utils.ShowMessageAsync(respuesta == null ? "error critico" : respuesta.respuesta.descripcion);
                        }

                    }
                    else
                    {
                        Utils.ShowMessageAsync("Es necesario capturar un nombre de inmueble.");
                    }
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
                catch (Exception ex)
                {
                    string error = ex.Message;
                    Utils.ShowMessage("El servidor esta tardando más de lo normal. Intenta más tarde.");
                    SetPageState(AppEnumerators.PageStateEnum.Waiting);
                }
            });
        }


        public string NombreInmueble
        {
            get
            {
                return m_nombreInmueble;
            }

            set
            {
                m_nombreInmueble = value;
                // Raising NombreInmueble lets bound views pick up a value set from code.
                OnPropertyChanged("NombreInmueble");
            }
        }


        public Boolean IsRunning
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
    }




}
