/*
 * Returns true for a patient whose sexo is exactly "Mujer" unless all four of the diabetes,
 * hypertension, breast cancer and colon cancer flags in App.global are set; any other sexo gives
 * false.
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
    public class IsEmbarazada
    {
        public IsEmbarazada()
        {

        }

        public bool Resultado()
        {
            if (App.global.paciente.sexo == "Mujer")
            {
                if (!App.global.diag_Diabetes || !App.global.diag_Hipertension || !App.global.diag_CancerMama || !App.global.diag_CancerColon)
                    return true;
            }


            return false;
        }
    }
}
