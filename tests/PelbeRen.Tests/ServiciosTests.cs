using System.Threading.Tasks;
using PelbeRen.Classes;
using Xunit;

namespace PelbeRen.Tests
{
    /// <summary>ServiceClient against the services stand-in, through the services setting.</summary>
    public class ServiciosTests
    {
        [Fact]
        public async Task ValidityOfAKnownAndAnUnknownNss()
        {
            _ = AppHost.Server;

            var known = await ServiceClient.ValidityAsync("1203851234");
            Assert.True(known.respuesta.status);
            Assert.Equal("MARIA GUADALUPE", known.Nombre?.ToUpper());

            var unknown = await ServiceClient.ValidityAsync("9999999999");
            Assert.False(unknown.respuesta.status);
            Assert.NotEqual("0", unknown.codigoError);
        }
    }
}
