using System;
using System.IO;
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
            string saved = AppConstants.WebApiUri;
            AppConstants.WebApiUri = "";
            string url = ServiciosRest.GetWebURI(ServiciosRest.Servicios.Appointment, parameters);
            AppConstants.WebApiUri = saved;

            const string route = "https://movil.drarono.gob.mx/OSB_CMD_Rest3/service/agendacita/";
            Assert.StartsWith(route, url);
            Assert.Equal(parameters, Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(route.Length))));
        }

        [Fact]
        public void ServicesSettingKeepsTheHostAsFirstSegment()
        {
            string saved = AppConstants.WebApiUri;
            try
            {
                AppConstants.WebApiUri = "";
                Assert.Equal("https://canalmovil.drarono.gob.mx/apimobile-token/v3/tokens/123456",
                    ServiciosRest.GetWebURI(ServiciosRest.Servicios.ValidarToken, "123456"));
                AppConstants.WebApiUri = "http://127.0.0.1:5080";
                Assert.Equal("http://127.0.0.1:5080/rpci.drarono.gob.mx/msreci-suscripciones/api/suscripciones/infoTrabajador/1234567890",
                    ServiciosRest.GetWebURI(ServiciosRest.Servicios.RECISuscripcion, "infoTrabajador/1234567890"));
            }
            finally
            {
                AppConstants.WebApiUri = saved;
            }
        }

        [Fact]
        public void SessionSurvivesSaveAndRead()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pelberen-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            var storage = new LocalStorage();
            Assert.Null(storage.ReadLocalData());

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
