using System;
using System.Text;
using PelbeRen.Classes;
using PelbeRen.Droid.Dependencies;
using PelbeRen.Entities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelbeRen.Tests
{
    /// <summary>Rules the jobs rest on that need no page: routes, the services setting, stored state.</summary>
    public class RulesTests
    {
        [Fact]
        public void AppointmentRouteCarriesItsParametersInBase64()
        {
            string parameters = "{Nss:'1234567890',Tipo:'1',Folio: 'Zm9saW8=123'}";
            string url = ServiciosRest.SetAppointments(parameters);

            const string route = "https://movil.drarono.gob.mx/OSB_CMD_Rest3/service/agendacita/";
            Assert.StartsWith(route, url);
            Assert.Equal(parameters, Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(route.Length))));
        }

        [Fact]
        public void ServicesSettingKeepsTheHostAsFirstSegment()
        {
            string stand_in = AppHost.Server.BaseUrl;
            Assert.Equal(stand_in + "canalmovil.drarono.gob.mx/apimobile-token/v3/tokens/123456",
                ServiciosRest.GetWebURI(ServiciosRest.Servicios.ValidarToken, "123456"));
            Assert.Equal(stand_in + "rpci.drarono.gob.mx/msreci-suscripciones/api/suscripciones/infoTrabajador/1234567890",
                ServiciosRest.GetWebURI(ServiciosRest.Servicios.RECISuscripcion, "infoTrabajador/1234567890"));
        }

        [Fact]
        public void SessionSurvivesSaveAndRead()
        {
            _ = AppHost.Server;
            var storage = new LocalStorage();
            var model = new AppModel();
            model.InfoSesion.NSS = "1234567890";
            model.InfoSesion.CURP = "GOMA800101HDFRRN09";
            storage.SaveLocalData(model);

            var read = storage.ReadLocalData();
            Assert.Equal("1234567890", read.InfoSesion.NSS);
            Assert.Equal("GOMA800101HDFRRN09", read.InfoSesion.CURP);
        }
    }
}
