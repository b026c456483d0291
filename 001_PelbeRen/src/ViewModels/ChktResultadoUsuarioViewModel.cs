/*
 * Shows a summary of the registered patient and decides where the flow goes next. The constructor
 * logs analytics and calls Init, which reads App.global.paciente, builds the display name and an
 * age text, and flags missing phones. calcularEdad also stores the age in whole years for later
 * use. Continuar fetches four stored questionnaire results for the patient and keeps the first of
 * each in App.global. It turns their completion dates into day counts, raises shared flags, and
 * then pushes one of three pages depending on age, sex and those flags.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using PelbeRen.Classes;
using PelbeRen.Pages;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using System.Collections.Generic;
using Plugin.FirebaseAnalytics;
using Xamarin.Essentials;
using SkiaSharp;

namespace PelbeRen.ViewModels
{
    public class ChktResultadoUsuarioViewModel: ObservableObject
    {
        private INavigation inavigation;
        private int edad;
        private bool error = false;

        private string telcasa_vm = "";
        private string telcelular_vm = "";
        private string nombre_vm = "";
        private string edad_vm = "";
        private string sexo_vm = "";
        private string nss_vm = "";

        private string email_vm = "";
        private string consultorio_vm = "";
        private string agregado_vm = "";
        private bool editTelCasa_vm = false;
        private bool editTelCelular_vm = false;
        private bool derechohabiente_vm = false;

        public ICommand ContinuarCommand { get; set; }
        public ICommand HomePageCommand { get; set; }
        
        private bool IsRunning_vm;

        public ChktResultadoUsuarioViewModel(INavigation navigation)
        {
            DependencyService.Get<IAnalyticsService>()?.LogEvent("CHKT_Resultado_Usuario");
            CrossFirebaseAnalytics.Current.SetCurrentScreen("CHKT_Resultado_Usuario", "Page");

            // A SelectContent event with a fixed item id and name that identify this screen.
            var parameters = new Dictionary<string, object>
            {
                { ParameterName.ItemId, 35 },
                { ParameterName.ItemName, "CHKT_Resultado_Usuario" }
            };
            CrossFirebaseAnalytics.Current.LogEvent(EventName.SelectContent, parameters);

            // Init runs synchronously before Setup, so the age in edad is ready before any
            // Continuar call.
            Init();
            Setup(navigation);
            HomePageCommand = new Command(async () =>
            {
                await inavigation.PushAsync(new HomePage());
                GarbagePageCollector.RemoveAllPages(navigation);
            });
        }
        private void Setup(INavigation navigation)
        {
            inavigation = navigation;
            ContinuarCommand = new Command(Continuar);
        }
        private async void Continuar()
        {

                // Defaults used when a questionnaire has no stored result. 100 days never counts
                // as recent (30 or more), while 365 is over 182 and so sets Deteccion6Meses.
                int ultimo_diabetes = 100;
                int ultimo_hipertension = 100;
                int ultimo_gcapilar = 365;

                // The four requests run one after another. ConfigureAwait(false) lets the rest of
                // the method continue off the UI thread, which is why every alert and navigation
                // below goes through Device.BeginInvokeOnMainThread.
                ChktPacienteCuestionarioL pca = await ChktServices.GetPacienteCuestionario(App.global.paciente.id, "000000000000000000000002").ConfigureAwait(false);
                ChktPacienteCuestionarioL pcd = await ChktServices.GetPacienteCuestionario(App.global.paciente.id, "000000000000000000000004").ConfigureAwait(false);
                ChktPacienteCuestionarioL pch = await ChktServices.GetPacienteCuestionario(App.global.paciente.id, "000000000000000000000005").ConfigureAwait(false);
                ChktPacienteCuestionarioL pcg = await ChktServices.GetPacienteCuestionario(App.global.paciente.id, "000000000000000000000006").ConfigureAwait(false);

                // Any null reply aborts with an alert. An empty data array leaves the matching
                // App.global entry as it was, possibly holding a value from an earlier run.
                if (pca != null && pcd != null && pch != null && pcg != null) {

                if (pca.data.Length > 0)
                    App.global.pca = pca.data[0];
                if (pcd.data.Length > 0)
                    App.global.pcd = pcd.data[0];
                if (pch.data.Length > 0)
                    App.global.pch = pch.data[0];
                if (pcg.data.Length > 0)
                    App.global.pcg = pcg.data[0];
                }
                else
                {
                
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Application.Current.MainPage.DisplayAlert("CHKT En línea", "No se pudo cargar información del servidor. Verifique su conexión a internet o intente más tarde.", "Aceptar");
                    return;
                });
                return;
                }

            if(App.global.pca != null)
                DiasTranscurridos(Convert.ToDateTime(App.global.pca.ultimo_completado));
            // Converts completion dates to whole days with DiasTranscurridos. For example, a
            // diabetes questionnaire completed 10 days ago gives 10, which is under 30, so
            // CuestionarioDiabetesPrevio is set.
            if (App.global.pcd != null)
                ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(App.global.pcd.ultimo_completado));
            if (App.global.pch != null)
                ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(App.global.pch.ultimo_completado));
            if(App.global.pcg != null)
                ultimo_gcapilar = DiasTranscurridos(Convert.ToDateTime(App.global.pcg.ultimo_completado));

            // These shared flags are only set to true here, never cleared.
            if (ultimo_diabetes < 30)
                App.global.CuestionarioDiabetesPrevio = true;
            if (ultimo_hipertension < 30)
                App.global.CuestionarioHipertensionPrevio = true;
            if (ultimo_gcapilar > 182)
                App.global.Deteccion6Meses = true;

            // Order matters. Age under 20 wins over everything, then sexo "Mujer" always leads to
            // ChktEmbarazadaPage. Only the remaining patients with both recent questionnaires go
            // to ChktMensajeResultadoPage, and all others get ChktCuestionariosPage.
            if (edad < 20)
            {
                App.global.Menor20Edad = true;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(true));
                    return;
                });
            } else if (App.global.paciente.sexo == "Mujer")
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktEmbarazadaPage());
                    return;
                });
            }
            else if(App.global.CuestionarioDiabetesPrevio && App.global.CuestionarioHipertensionPrevio)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktMensajeResultadoPage(true));
                    return;
                });
            } else
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await inavigation.PushAsync(new ChktCuestionariosPage());
                    return;
                });
            }
        }

        private void Init()
        {
            SetPageState(AppEnumerators.PageStateEnum.Processing);
            IsRunning = true;
            // The second surname is appended only when present, so a missing one leaves a trailing
            // space.
            string nombre = App.global.paciente.nombre + " " + App.global.paciente.apaterno +  " " + (string.IsNullOrEmpty(App.global.paciente.amaterno) ? "": App.global.paciente.amaterno);
            // An empty phone turns on the matching edit flag so the view can offer editing.
            if (string.IsNullOrEmpty(App.global.paciente.telefono_casa))
                editTelF = true;
            if (string.IsNullOrEmpty(App.global.paciente.telefono_cel))
                editTelC = true;

            // Backing fields are written directly, so no change notifications fire for these
            // values.
            nombre_vm = nombre;
            edad_vm = calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);
            sexo_vm = App.global.paciente.sexo;
            telcasa_vm = App.global.paciente.telefono_casa;
            telcelular_vm = App.global.paciente.telefono_cel;
            email_vm = App.global.paciente.email;
            IsRunning = false;
            SetPageState(AppEnumerators.PageStateEnum.Waiting);
        }

        /// <summary>
        /// Years drop by one when this year's birthday hasn't come. Months wrap into 0–11 and drop
        /// by one when the day hasn't come. For example, birth month 5 day 20, today month 3 day
        /// 10, years 24 apart: months is -2, giving 23 years; then 12-2=10, minus 1 for the day
        /// gives 9, so "23 años 9 meses". Also sets edad and App.edad.
        /// </summary>
        private string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int years = hoy.Year - fnacimiento.Year;

            int months = hoy.Month - fnacimiento.Month;
            if (months < 0 || (months == 0 && hoy.Day < fnacimiento.Day))
                years--;

            months = 12 + months;
            if (hoy.Day < fnacimiento.Day)
                months--;

            months = months % 12;
            string a = (years == 1) ? " año " : " años ";
            string m = (months == 1) ? " mes " : " meses";
            edad = years;
            App.edad = (years).ToString();
            return (years).ToString() + a + months.ToString() + m;
        }

        /// <summary>
        /// Divides the tick difference by ticks per day and truncates, so partial days don't count.
        /// A date within the last day gives 0, and a future date gives zero or a negative count.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            return (int)((DateTime.Now.Ticks - fecha.Ticks) / TimeSpan.TicksPerDay);
        }
        public bool editTelF
        {
            get { return editTelCasa_vm; }
            set
            {
                editTelCasa_vm = value;
                OnPropertyChanged("editTelF");
            }
        }
        public bool editTelC
        {
            get { return editTelCelular_vm; }
            set
            {
                editTelCelular_vm = value;
                OnPropertyChanged("editTelC");
            }
        }
        public bool derechohabiente
        {
            get { return derechohabiente_vm; }
            set
            {
                derechohabiente_vm = value;
                OnPropertyChanged("derechohabiente");
            }
        }
        public string tNombre
        {
            get { return nombre_vm; }
            set
            {
                nombre_vm = value;
                OnPropertyChanged("tNombre");
            }
        }
        public string tEdad
        {
            get { return edad_vm; }
            set
            {
                edad_vm = value;
                OnPropertyChanged("tEdad");
            }
        }
        public string tSexo
        {
            get { return sexo_vm; }
            set
            {
                sexo_vm = value;
                OnPropertyChanged("tSexo");
            }
        }
        public string tTelfijo
        {
            get { return telcasa_vm; }
            set
            {
                telcasa_vm = value;
                OnPropertyChanged("tTelfijo");
            }
        }
        public string tTelcelular
        {
            get { return telcelular_vm; }
            set
            {
                telcelular_vm = value;
                OnPropertyChanged("tTelcelular");
            }
        }
        public string tEmail
        {
            get { return email_vm; }
            set
            {
                email_vm = value;
                OnPropertyChanged("tEmail");
            }
        }
        public string tNss
        {
            get { return nss_vm; }
            set
            {
                nss_vm = value;
                OnPropertyChanged("tNss");
            }
        }
        public string tConsultorio
        {
            get { return consultorio_vm; }
            set
            {
                consultorio_vm = value;
                OnPropertyChanged("tConsultorio");
            }
        }
        public string tAgregado
        {
            get { return agregado_vm; }
            set
            {
                agregado_vm = value;
                OnPropertyChanged("tAgregado");
            }
        }
        public bool IsRunning
        {
            get { return IsRunning_vm; }
            set
            {
                IsRunning_vm = value;
                OnPropertyChanged("IsRunning");
            }
        }
    }
}
