/*
 * Decides whether the patient finished a health questionnaire in the last 30 days for a condition
 * they have not been diagnosed with, reading records and diagnosis flags from App.global.
 * CalcularUltimoResultados turns each present record's completion date into a day count stored in
 * the ultimo_ fields, and Resultado runs it before testing those counts.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http.Headers;
using System.Net.Http;
using PelbeRen.Models;
using System.Net.Mail;
using System.Net.Mime;
using static PelbeRen.Classes.ServiciosRest;
using Newtonsoft.Json;
using SQLite;

namespace PelbeRen.Classes.ValidacionesCHKT
{
    public class IsCuestionario
    {
        private int fecha_calculo_cruce;

        /// <summary>
        /// A field whose record is null keeps this default, which is above the 30-day limit
        /// Resultado checks, so it never counts as recent. The fields are not reset between calls,
        /// so a record that later becomes null keeps the count from an earlier call.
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


        public IsCuestionario()
        {

        }

        public bool Resultado()
        {
            // A completion date that cannot be parsed yields false, as in IsResultado.
            try { CalcularUltimoResultados(); } catch (Exception) { return false; }
            // True if any single check passes. For example, no diabetes diagnosis and a diabetes
            // record completed 12 days ago gives true. The breast and prostate checks apply only
            // when sexo is exactly "Mujer" or "Hombre", and the ultimo_previocancercr check has no
            // diagnosis condition.
            if ((!App.global.diag_Diabetes && ultimo_diabetes <= 30)
                           || (!App.global.diag_Hipertension && ultimo_hipertension <= 30)
                           || ((App.global.paciente.sexo == "Mujer") && !App.global.diag_CancerMama && ultimo_cancermama <= 30)
                           || ((App.global.paciente.sexo == "Hombre") && !App.global.diag_CancerProstata && ultimo_cancerprostata <= 30)
                           || (ultimo_previocancercr <= 30)
                           || (!App.global.diag_CancerColon && ultimo_cancercr <= 30))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Each non-null record's ultimo_completado goes through Convert.ToDateTime, which throws
        /// when the value cannot be converted. Fields set by the earlier steps then keep their new
        /// values.
        /// </summary>
        public void CalcularUltimoResultados()
        {
            if (App.global.pca != null)
            {
                this.ultimo_antecedentes = DiasTranscurridos(Convert.ToDateTime(App.global.pca.ultimo_completado));

            }

            if (App.global.pcd != null)
            {
                this.ultimo_diabetes = DiasTranscurridos(Convert.ToDateTime(App.global.pcd.ultimo_completado));
            }

            if (App.global.pch != null)
            {
                this.ultimo_hipertension = DiasTranscurridos(Convert.ToDateTime(App.global.pch.ultimo_completado));
            }

            if (App.global.pcg != null)
            {
                this.ultimo_gcapilar = DiasTranscurridos(Convert.ToDateTime(App.global.pcg.ultimo_completado));
            }

            if (App.global.pcpcm != null)
            {
                this.ultimo_previocancermama = DiasTranscurridos(Convert.ToDateTime(App.global.pcpcm.ultimo_completado));
            }

            if (App.global.pcpcp != null)
            {
                this.ultimo_previocancerprostata = DiasTranscurridos(Convert.ToDateTime(App.global.pcpcp.ultimo_completado));
            }

            if (App.global.pccm != null)
            {
                this.ultimo_cancermama = DiasTranscurridos(Convert.ToDateTime(App.global.pccm.ultimo_completado));
            }

            if (App.global.pccp != null)
            {
                this.ultimo_cancerprostata = DiasTranscurridos(Convert.ToDateTime(App.global.pccp.ultimo_completado));
            }

            if (App.global.pccr != null)
            {
                this.ultimo_previocancercr = DiasTranscurridos(Convert.ToDateTime(App.global.pccr.ultimo_completado));
            }

            if (App.global.cccr != null)
            {
                this.ultimo_cancercr = DiasTranscurridos(Convert.ToDateTime(App.global.cccr.ultimo_completado));
            }

        }

        /// <summary>
        /// Ticks are 100 ns, so /10000 gives milliseconds, followed by seconds, minutes, hours and
        /// days, with integer division truncating toward zero. For example, 30 days and 23 hours
        /// ago gives 30, still within Resultado's limit; a date in the future gives zero or a
        /// negative count, which also passes.
        /// </summary>
        private int DiasTranscurridos(DateTime fecha)
        {
            return (int)((DateTime.Now.Ticks - fecha.Ticks) / 10000 / 1000 / 60 / 60 / 24);
        }


       

    }
}
