/*
 * Checks a routing rule that needs no page: the appointment route is a fixed prefix plus the
 * Base64 of the parameter text. Parallel runs are off for the whole assembly, so tests that share
 * the one app started by AppHost run one at a time.
 */
using System;
using System.Text;
using PelbeRen.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelbeRen.Tests
{
    /// <summary>Rules the jobs rest on that need no page: routes.</summary>
    public class RulesTests
    {
        [Fact]
        public void AppointmentRouteCarriesItsParametersInBase64()
        {
            string parameters = "{Nss:'1234567890',Tipo:'1',Folio: 'Zm9saW8=123'}";
            string url = ServiciosRest.SetAppointments(parameters);

            const string route = "https://movil.drarono.gob.mx/OSB_CMD_Rest3/service/agendacita/";
            Assert.StartsWith(route, url);
            // Decoding everything after the prefix as UTF-8 must give back the exact input, so
            // nothing is appended after the Base64 and the quotes and spaces survive.
            Assert.Equal(parameters, Encoding.UTF8.GetString(Convert.FromBase64String(url.Substring(route.Length))));
        }
    }
}
