/*
 * Decides whether a patient counts as at risk, using the shared App.global state and a risk
 * calculation fetched from a remote service. ResultadoAsync starts that fetch and waits on it
 * against a 25-second delay. It then recomputes how many days ago each stored questionnaire was
 * completed and applies the rules. Patients diagnosed with diabetes, hypertension and colorectal
 * cancer whose sex-matched breast or prostate cut-off is N are not at risk. Otherwise, completing
 * any relevant questionnaire within the last 30 days makes them at risk, and any exception yields
 * false.
 */
using System;
using System.Threading.Tasks;
using PelbeRen.Entities;
using PelbeRen.Interfaces;
using Xamarin.Forms;

namespace PelbeRen.Classes.ValidacionesCHKT
{
    public class IsRiesgo
    {
        PelbeRen.Interfaces.ILocalStorage _localStorage;
        AppModel _appModel;

        private int fecha_calculo_cruce;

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
        /// <summary>
        /// Holds the latest risk calculation; ResultadoAsync reads its data for the breast and
        /// prostate cut-offs.
        /// </summary>
        public ChktPPDData calculo_riego = new ChktPPDData();

        public IsRiesgo()
        {

        }
        public async Task<Boolean> ResultadoAsync()
        {
            try
            {
                var source = new System.Threading.CancellationTokenSource();
                Task<ChktPPDData> task = Init();
                // WhenAny races the service call against a 25000 ms delay, and the continuation
                // then assigns task.Result. If the call faulted, that read throws, the awaited
                // continuation rethrows, and the catch returns false.
                await Task.WhenAny(task, Task.Delay(25000, source.Token)).ContinueWith((completada) =>
                {
                    calculo_riego = task.Result;
                });

                // This call is not awaited. The day counts are set before its first await, so they
                // are ready for the checks below, while its own refetch of calculo_riego completes
                // later.
                CalcularUltimoResultados();

                // Each exclusion needs every one of its conditions at once; a patient matching
                // neither falls through to the recency test.
                if (App.global.diag_Diabetes && App.global.diag_Hipertension && App.global.paciente.sexo == "Mujer" && this.calculo_riego.data.corte_cancer_mama == "N" && App.global.diag_CancerColon)
                {
                    return false;
                }
                if (App.global.diag_Diabetes && App.global.diag_Hipertension && App.global.paciente.sexo == "Hombre" && this.calculo_riego.data.corte_cancer_prostata == "N" && App.global.diag_CancerColon)
                {
                    return false;
                }
                else if (this.ultimo_diabetes <= 30 || this.ultimo_hipertension <= 30 ||
                    (
                        (App.global.paciente.sexo == "Mujer" && this.ultimo_cancermama <= 30) ||
                        (App.global.paciente.sexo == "Hombre" && this.ultimo_cancerprostata <= 30) ||
                        this.ultimo_previocancercr <= 30 || this.ultimo_cancercr < 30))
                {
                    // Reached when any one of diabetes, hypertension, the sex-matched breast or
                    // prostate check, or the first colorectal check was completed at most 30 days
                    // ago. It is also reached when the second colorectal check was completed
                    // strictly under 30 days ago.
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
        /// Fetches the risk calculation by the patient's id, storing it in calculo_riego as well as
        /// returning it.
        /// </summary>
        private async Task<ChktPPDData> Init()
        {
            calculo_riego = await ChktServices.GetPPD(App.global.paciente.getId());
            return calculo_riego;
        }

        /// <summary>
        /// Computes the same per-questionnaire day counts as the result checker, followed by a
        /// second risk fetch. Any failure resets calculo_riego to a new empty ChktPPDData, and
        /// because the method is async void, callers cannot observe when it finishes.
        /// </summary>
        public async void CalcularUltimoResultados()
        {
            try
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
                this.calculo_riego = await ChktServices.GetPPD(App.global.paciente.getId());
            }
            catch (Exception)
            {
                this.calculo_riego = new ChktPPDData();
            }
        }

        /// <summary>
        /// Counts whole days from fecha to now, truncated toward zero: 47 hours gives 1.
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
