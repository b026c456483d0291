/*
 * Decides whether a patient's checkup results qualify for a positive outcome, reading and writing
 * the shared App.global state. Resultado first runs Init, which loads the patient from a remote
 * service or falls back to the locally stored one, computes the age, and copies the remote
 * diagnosis flags into App.global. It then turns each stored questionnaire's last completion into
 * a day count. The answer is true for patients under 20, for pregnant patients, for patients in
 * all four diagnosis groups, or for those who completed every relevant questionnaire within 30
 * days. Any exception yields false.
 */
using System;
using System.Threading.Tasks;
using PelbeRen.Entities;
using Xamarin.Forms;
using PelbeRen.Interfaces;

namespace PelbeRen.Classes.ValidacionesCHKT
{
    public class IsResultado
    {
        ILocalStorage _localStorage;
        AppModel _appModel;

        private int edad;
        private int fecha_calculo_cruce;
        /// <summary>
        /// Init completes this in its finally block. Resultado awaits it because Init is async void
        /// and cannot be awaited directly.
        /// </summary>
        private TaskCompletionSource<bool> _initDone = new TaskCompletionSource<bool>();

        /// <summary>
        /// These fields hold the days since each questionnaire was last completed. The defaults
        /// exceed the 30-day limit used below, so a missing record counts as not recent.
        /// </summary>
        public int ultimo_antecedentes = 100;
        public int ultimo_diabetes = 100;
        public int ultimo_hipertension = 100;
        public int ultimo_previocancermama = 100;
        public int ultimo_previocancerprostata = 100;
        public int ultimo_cancermama = 100;
        public int ultimo_cancerprostata = 100;
        public int ultimo_gcapilar = 365;
        public int ultimo_previocancercr = 100;
        public int ultimo_cancercr = 100;

        public IsResultado()
        {

        }
        public async Task<Boolean> Resultado()
        {
            try
            {
                // Init replaces _initDone before its first await, so the task awaited here belongs
                // to this run. The finally block guarantees it completes even when loading fails.
                Init(); await _initDone.Task; CalcularUltimoResultados();
                // Recomputes the age against today's date, setting edad and App.edad from the
                // patient that Init may have just replaced.
                calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Today);
                // Being under 20 short-circuits every other check and also records the fact in
                // App.global.Menor20Edad.
                if (edad < 20)
                {
                    App.global.Menor20Edad = true;
                    return true;
                }
                if (App.global.MujerEmbarazada)
                {
                    return true;
                }
                // Each group passes if it is either diagnosed remotely (diag_) or selected (sel_).
                // Breast and prostate form a single group, so diabetes, hypertension,
                // breast-or-prostate and colon must all hold.
                if ((App.global.diag_Diabetes || App.global.sel_Diabetes) && (App.global.diag_Hipertension || App.global.sel_Hipertension)
                    && (App.global.diag_CancerMama || App.global.sel_CancerMama || App.global.diag_CancerProstata || App.global.sel_CancerProstata)
                    && (App.global.diag_CancerColon || App.global.sel_CancerColon))
                {
                    return true;
                }
                else if (ultimo_diabetes <= 30 && this.ultimo_hipertension <= 30 &&
                    ((App.global.paciente.sexo == "Mujer" && this.ultimo_cancermama <= 30) || (App.global.paciente.sexo == "Hombre" && this.ultimo_cancerprostata <= 30)) &&
                   this.ultimo_previocancercr <= 30 && this.ultimo_cancercr <= 30)
                {
                    // Reached when diabetes, hypertension, the sex-matched breast or prostate
                    // check and both colorectal checks were all completed at most 30 days ago. A
                    // sexo other than Mujer or Hombre fails the sex clause.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                var mensaje = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Loads patient data and derived state into App.global. It reports completion only through
        /// _initDone, so callers must await that task rather than this method.
        /// </summary>
        public async void Init()
        {
            _initDone = new TaskCompletionSource<bool>();
            try
            {
                _localStorage = DependencyService.Get<ILocalStorage>();
                _appModel = _localStorage.ReadLocalData();

                // Asks the service using the current patient's curp and email. The result replaces
                // App.global.paciente only when it returns data with a non-empty curp or email;
                // otherwise the locally stored patient is used.
                ChktPaciente p = await ChktServices.GetPaciente(App.global.paciente.curp, App.global.paciente.email);

                if (p.data != null)
                {
                    if (!string.IsNullOrEmpty(p.data.curp) || !string.IsNullOrEmpty(p.data.email))
                    {
                        App.global.paciente = p.data;
                    }
                    else
                    {
                        App.global.paciente = _appModel.paciente;
                    }
                }
                else
                {
                    App.global.paciente = _appModel.paciente;
                }

                // Sets edad early so that it reflects the patient chosen above.
                calcularEdad(App.global.paciente.fecha_nacimiento, DateTime.Now);

                var temp_fecha = App.global.paciente.base_cruce.fecha_calculo.ToString();

                var fecha_calculo = "";

                // An eight-character value is read as digits YYYYMMDD and reshaped to YYYY-MM-DD;
                // inserting at index 6 first keeps index 4 pointing at the right spot. Zero or any
                // other length falls back to 1900-01-01, which gives a very large day count.
                if (temp_fecha != "0" && temp_fecha.Length == 8)
                {
                    fecha_calculo = temp_fecha.Insert(6, "-");
                    fecha_calculo = fecha_calculo.Insert(4, "-");
                }
                else
                {
                    fecha_calculo = "1900-01-01";
                }

                // Convert.ToDateTime parses with the current culture. A parse failure jumps to the
                // catch, leaving the diagnosis flags below unchanged.
                var d = Convert.ToDateTime(fecha_calculo);
                fecha_calculo_cruce = this.DiasTranscurridos(d);

                // Only the exact string "1" sets a flag; null or any other value clears it.
                App.global.diag_Diabetes = App.global.paciente.base_cruce.t == "1" ? true : false;
                App.global.diag_Hipertension = App.global.paciente.base_cruce.riesgo_presionalta == "1" ? true : false;
                App.global.diag_CancerMama = App.global.paciente.base_cruce.ind_cancer_mama == "1" ? true : false;
                App.global.diag_CancerProstata = App.global.paciente.base_cruce.ind_cancer_prostata == "1" ? true : false;
                App.global.diag_CancerColon = App.global.paciente.base_cruce.ind_cancer_cr == "1" ? true : false;
            }
            catch (Exception ex)
            {
                var x = ex.Message;
            }
            finally
            {
                // TrySetResult does not throw on an already completed source, and it signals true
                // whether or not loading succeeded.
                _initDone.TrySetResult(true);
            }
        }

        /// <summary>
        /// Converts each non-null questionnaire's ultimo_completado into whole days ago. A null
        /// questionnaire keeps the field's current value, and an unparsable date throws out to
        /// Resultado's catch.
        /// </summary>
        public void CalcularUltimoResultados()
        {

            if (App.global.pca != null)
            {
                this.ultimo_antecedentes = this.DiasTranscurridos(Convert.ToDateTime(App.global.pca.ultimo_completado));
            }

            if (App.global.pcd != null)
            {
                this.ultimo_diabetes = this.DiasTranscurridos(Convert.ToDateTime(App.global.pcd.ultimo_completado));
            }

            if (App.global.pch != null)
            {
                this.ultimo_hipertension = this.DiasTranscurridos(Convert.ToDateTime(App.global.pch.ultimo_completado));
            }

            if (App.global.pcg != null)
            {
                this.ultimo_gcapilar = this.DiasTranscurridos(Convert.ToDateTime(App.global.pcg.ultimo_completado));
            }
            if (App.global.pcpcm != null)
            {
                this.ultimo_previocancermama = this.DiasTranscurridos(Convert.ToDateTime(App.global.pcpcm.ultimo_completado));
            }
            if (App.global.pcpcp != null)
            {
                this.ultimo_previocancerprostata = this.DiasTranscurridos(Convert.ToDateTime(App.global.pcpcp.ultimo_completado));
            }
            if (App.global.pccm != null)
            {
                this.ultimo_cancermama = this.DiasTranscurridos(Convert.ToDateTime(App.global.pccm.ultimo_completado));
            }
            if (App.global.pccp != null)
            {
                this.ultimo_cancerprostata = this.DiasTranscurridos(Convert.ToDateTime(App.global.pccp.ultimo_completado));
            }
            if (App.global.pccr != null)
            {
                this.ultimo_previocancercr = this.DiasTranscurridos(Convert.ToDateTime(App.global.pccr.ultimo_completado));
            }
            if (App.global.cccr != null)
            {
                this.ultimo_cancercr = this.DiasTranscurridos(Convert.ToDateTime(App.global.cccr.ultimo_completado));
            }

        }

        /// <summary>
        /// Computes completed years and leftover months between two dates, stores the years in edad
        /// and App.edad, and returns both as text. Example: born on day 20 of month 5 and today is
        /// day 10 of month 5, 24 years later. nanios 24 drops to 23, nmeses 0 becomes 12 and then
        /// 11, and 11 % 12 stays 11, giving 23 años 11 meses.
        /// </summary>
        string calcularEdad(DateTime fnacimiento, DateTime hoy)
        {
            int nanios = hoy.Year - fnacimiento.Year;

            int nmeses = hoy.Month - fnacimiento.Month;

            if (nmeses < 0 || (nmeses == 0 && hoy.Day < fnacimiento.Day))
            {
                nanios--;
            }

            // Adding 12 makes a negative month difference positive before the modulo, and the day
            // check removes the partial month.
            nmeses = 12 + nmeses;
            if (hoy.Day < fnacimiento.Day)
            {
                nmeses--;
            }

            nmeses %= 12;

            string aniosstr = nanios == 1 ? " año " : " años ";
            string mesesstr = nmeses == 1 ? " mes " : " meses";

            edad = nanios;

            App.edad = nanios.ToString();

            return nanios.ToString() + aniosstr + nmeses.ToString() + mesesstr;
        }
        /// <summary>
        /// Counts whole days from fecha to now, truncated toward zero: 36 hours gives 1, and a
        /// future fecha gives zero or a negative count.
        /// </summary>
        int DiasTranscurridos(DateTime fecha)
        {
            DateTime HoyDia = DateTime.Now;
            long ticks = HoyDia.Ticks - fecha.Ticks;
            int k = (int)(ticks / TimeSpan.TicksPerMillisecond / 1000 / 60 / 60 / 24);

            return k;
        }
    }
}
