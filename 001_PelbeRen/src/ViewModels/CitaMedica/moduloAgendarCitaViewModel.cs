/*
 * Loads free appointment slots for the stored beneficiary, lets the user pick a consulting room on
 * one date, and opens the results page. The constructor starts Setup without awaiting it. Setup
 * reads the cached AppModel, requests availability with tomorrow's date under a 30-second limit,
 * keeps slots whose date prefix equals SelectedFechaCita, and offers each distinct consultorio
 * once in the picker. Choosing a room reveals the list, and NextPageCommand narrows the shared
 * task2 response to that room's slots and hands it to ResultadoFechaCitaPage. When nothing is
 * available or the call fails with a message, the page pops itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PelbeRen.Classes;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Pages;
using PelbeRen.Pages.CitaMedica;
using Plugin.FirebaseAnalytics;
using Xamarin.Forms;
namespace PelbeRen.ViewModels.CitaMedica
{
    public class moduloAgendarCitaViewModel : ObservableObject
    {
        #region Variables
        private ILocalStorage _localStorage;
        private INavigation _navigation;
        private AppModel _appModel;
        List<PickerItem> m_modulos = new List<PickerItem>();

        List<ItemsAvailability> m_modulosItems = new List<ItemsAvailability>();
        
        List<ItemsAvailability> modulo_Item = new List<ItemsAvailability>();
        List<ItemsAvailability> modulosFec = new List<ItemsAvailability>();
        List<PickerItem> list = new List<PickerItem>();
        private string m_Selectedmodulo, m_SelectedmoduloCita;
        private string m_appointment;
        private string m_nameBeneficiario;
        private string m_CURPBeneficiario;
        private bool _listVisible;
        /// <summary>
        /// Availability response shared between Setup, which fills it, and NextPageCommand, which
        /// overwrites its listaDisponibles before passing it on.
        /// </summary>
        RespuestaAvailabilityUMF task2 = new RespuestaAvailabilityUMF();
        public string SelectedFechaCita;
        #endregion
        #region Comandos
        public ICommand NextPageCommand { get; set; }
        public ICommand HoraCommand { get; set; }
        public ICommand HomePageCommand { get; set; }

        #endregion
        #region Getter & Setter
        public string NameBeneficiario
        {
            get => m_nameBeneficiario;
            set
            {
                m_nameBeneficiario = value;
                OnPropertyChanged(nameof(NameBeneficiario));
            }
        }
        public bool ListVisible
        {
            get => _listVisible;
            set { _listVisible = value; OnPropertyChanged(nameof(ListVisible)); }
        }
        public string CURPBeneficiario
        {
            get => m_CURPBeneficiario;
            set
            {
                m_CURPBeneficiario = value;
                OnPropertyChanged(nameof(CURPBeneficiario));

            }
        }
       

         /// <summary>
         /// Unlike the other properties, setting this raises no change notification.
         /// </summary>
         public string ClickedAppointment
        {
            get => m_appointment;
            set => m_appointment = value;
        }

        public List<PickerItem> modulos
        {
            get => m_modulos;
            set
            {
                m_modulos = value;
                OnPropertyChanged(nameof(modulos));
            }
        }

        /// <summary>
        /// Both selection setters run OnmoduloChanged, so either one reveals the list.
        /// </summary>
        public string Selectedmodulo
        {
            get => m_Selectedmodulo;
            set
            {
                m_Selectedmodulo = value;
                OnmoduloChanged();
                OnPropertyChanged(nameof(Selectedmodulo));
            }
        }
        public string SelectedmoduloCita
        {
            get => m_SelectedmoduloCita;
            set
            {
                m_SelectedmoduloCita = value;
                OnmoduloChanged();
                OnPropertyChanged(nameof(SelectedmoduloCita));
            }
        }

        #endregion
        #region Constructor
        public moduloAgendarCitaViewModel(INavigation navigation, string Fecha)
        {
            _navigation = navigation;
            DependencyService.Get<IAnalyticsService>()?.LogEvent("Lista_Disponibilidad_Cita");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("Lista_Disponibilidad_Cita", "Page");
            var parameters = new Dictionary<string, object>
                {
                    {ParameterName.ItemId, 64},
                    {ParameterName.ItemName, "Lista_Disponibilidad_Cita"}
                };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);
            //cargar la pagina de disponibles
            Setup(navigation);
            SelectedFechaCita = Fecha;
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });

            NextPageCommand = new Command(async () =>
            {
                if (list != null)
                {
                    // Filters from modulosFec, the date-filtered slots, rather than from
                    // task2.listaDisponibles, so pressing again after changing room still sees
                    // every room for that date. Slots in rooms A, A and B with B chosen leave one
                    // slot.
                    task2.listaDisponibles = modulosFec.FindAll(x => x.consultorio == this.SelectedmoduloCita);
                    await _navigation.PushAsync(new ResultadoFechaCitaPage(SelectedFechaCita, AppEnumerators.Acceso.CHKT, task2));
                }



            });
            
            
        }
        #endregion
        #region Setup
        private async void Setup(INavigation navigation)
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            _localStorage = DependencyService.Get<ILocalStorage>();
            _appModel = _localStorage.ReadLocalData();
            NameBeneficiario = _appModel.beneficiario.nombre;
            CURPBeneficiario = _appModel.beneficiario.CURP;
            try
            {
                var noData = false;
                var timeoutlimit = new System.Threading.CancellationTokenSource();
                var task = TimeOutTask(AppEnumerators.Acceso.CHKT);
                // Races the request against a 30000 ms delay: a timeout leaves task2 unchanged, a
                // fault sets its status to false, and otherwise the result replaces task2.
                await Task.WhenAny(task, Task.Delay(30000, timeoutlimit.Token))
                    .ContinueWith(completed =>
                    {
                        if (!(task.IsCompleted)) noData = true;
                        else
                        {
                            if (task.Status == TaskStatus.Faulted)
                            {
                                task2.status = false;

                            }
                            else
                            {
                                task2 = task.Result;
                            }

                        }
                    });
                if (task2.status)
                {
                    m_modulosItems = task2.listaDisponibles;
                    // Compares the first ten characters of each slot's sFecha with
                    // SelectedFechaCita, then adds each consultorio once: rooms A, A and B give
                    // two picker items, each with the room as both key and label. An sFecha
                    // shorter than ten characters throws into the empty catch.
                    modulosFec = m_modulosItems.FindAll(x => x.sFecha.Substring(0, 10) == this.SelectedFechaCita);
                    foreach (string item in modulosFec.Select(x => x.consultorio).Distinct())
                    {
                        list.Add(new PickerItem(item, item));
                    }
                    modulos = list;
                    // An empty result for the chosen date shows the no-modules message and pops
                    // back.
                    if (modulos.Count == 0)
                    {
                        Utils.ShowMessageAsync("No hay módulos disponibles.");
                        await navigation.PopAsync();

                    }
                }
                else
                {
                    // With no codigoError, the service's mensajeError is shown, or the slow-server
                    // message when it is empty, and the page pops; with a code, only "204" is
                    // handled, and other codes leave the page open with no modules.
                    if (!task2.status && String.IsNullOrEmpty(task2.codigoError))
                    {
                        if (String.IsNullOrEmpty(task2.mensajeError))
                        { Utils.ShowMessage("El servidor esta tardando más de lo normal. Intenta más tarde."); }
                        else
                        { Utils.ShowMessage(task2.mensajeError); }
                        await navigation.PopAsync();
                    }
                    else
                    {
                        if (task2.respuesta.codigoError == "204")
                        {
                            Utils.ShowMessageAsync("No hay módulos disponibles.");
                            await navigation.PopAsync();
                        }
                    }
                }


            }
            catch
            {
                
            }
            // Reached whether or not the try threw, because the empty catch swallows any
            // exception; HomePageCommand is reassigned and the page returns to Waiting in every
            // case.
            HomePageCommand = new Command(async () =>
            {
                await _navigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        #endregion
        #region Seleccionar Doctor
        private void OnmoduloChanged()
        {
           
            // Only toggles ListVisible; the chosen room is read later by NextPageCommand.
            ListVisible = true;

        }
        #endregion
        #region Task Timeouts
        /// <summary>
        /// Requests availability for the beneficiary's cvePresupuestal, consultorio and turno, with
        /// tomorrow's date formatted dd/MM/yyyy and the fixed "80,87" argument passed through
        /// unchanged.
        /// </summary>
        private async Task<RespuestaAvailabilityUMF> TimeOutTask(AppEnumerators.Acceso acceso)
        {
            string ClaveUMF = _appModel.beneficiario.cvePresupuestal;
            DateTime oDate = DateTime.Now;
            oDate = oDate.AddDays(1);
            string FechaAntesRegistro = oDate.ToString("dd/MM/yyyy");
            return await ServiceClient.ObtenerDisponibilidadMP(ClaveUMF, FechaAntesRegistro, _appModel.beneficiario.consultorio, _appModel.beneficiario.turno, "80,87", acceso);
        }
        #endregion
    }
}
