/*
 * Decides from App.global whether paciente.vigencia is set and at least one diagnosis flag
 * relevant to the patient's sexo is on.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http.Headers;
using System.Net.Http;
using PelbeRen.Models;
using System.Net.Mail;
using System.Net.Mime;
using static PelbeRen.Classes.ServiciosRest;
using Newtonsoft.Json;
using PelbeRen.Interfaces;
using PelbeRen.Entities;

namespace PelbeRen.Classes.ValidacionesCHKT
{
    public class IsDiagnostico
    {
        private ILocalStorage _localStorage;
        private AppModel _appModel;


        public IsDiagnostico()
        {

        }

        public bool Resultado()
        {
            // False when vigencia is not set. Otherwise it is false only when diabetes,
            // hypertension, the sex-matched cancer and colon cancer are all undiagnosed. A sexo
            // other than exactly "Mujer" or "Hombre" skips the inner checks, so the result is
            // true.
            if (!App.global.paciente.vigencia)
                return false;

            if (!App.global.diag_Diabetes && !App.global.diag_Hipertension)
            {
                if ((App.global.paciente.sexo == "Mujer" && !App.global.diag_CancerMama) || (App.global.paciente.sexo == "Hombre" && !App.global.diag_CancerProstata))
                {
                    if (!App.global.diag_CancerColon)
                        return false;
                }
            }

            return true;
        }
    }
}
