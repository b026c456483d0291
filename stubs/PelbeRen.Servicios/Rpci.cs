// Stand-in for the institute's REST services (not the real service): rpci.drarono.gob.mx (RPCI
// subscription and report), reports.example (the report PDF the app opens) and the older
// contribution-weeks service on msamid-semcotizadas-qa.cloudapps.drarono.gob.mx (v2, PDF in Base64).
using static PelbeRen.Servicios.Http;

namespace PelbeRen.Servicios;

static class Rpci
{
    const string H = "rpci.drarono.gob.mx";
    const string NoSuscrito = "El trabajador no se encuentra suscrito al programa RECI";

    public static void Map(Rutas r)
    {
        var st = r.St;
        const string sus = "/msreci-suscripciones/api/suscripciones";
        r.Get(H, sus + "/infoTrabajador/{nss}", q =>
        {
            var p = st.PorNss(q.R("nss"));
            if (p == null) return J(new { suscrito = false, message = $"No se encontró información del trabajador con NSS {q.R("nss")}." }, 404);
            return J(new { suscrito = p.Rpci.Suscrito, message = p.Rpci.Suscrito ? "El trabajador se encuentra suscrito al programa RECI" : NoSuscrito });
        });
        // The app reads the body of a 2xx reply; on any other it reads the status (406: already subscribed).
        r.Post(H, sus, q =>
        {
            var p = st.PorNss(q.B("nss"));
            if (p == null || p.Curp != q.B("curp")?.Trim().ToUpperInvariant())
                return J(new { suscrito = false, message = "El NSS y la CURP no corresponden a un trabajador registrado." }, 404);
            if (p.Rpci.Suscrito) return J(new { suscrito = false, message = "El NSS indicado ya cuenta con una suscripción activa" }, 406);
            if (!EsCorreo(q.B("correo"))) return J(new { suscrito = false, message = "El correo electrónico no es válido." }, 400);
            p.Rpci.Suscrito = true;
            st.tramites.Add(new Tramite { Folio = st.Folio("RPCI"), Tipo = "suscripcionRpci", Curp = p.Curp, Detalle = q.B("correo") });
            return J(new { suscrito = true, message = $"Suscripción registrada; recibirás tu reporte en {q.B("correo")}." }, 201);
        });
        r.Delete(H, sus, q =>
        {
            var p = st.PorNss(q.B("nss"));
            if (p == null) return J(new { suscrito = false, message = "No se encontró información del trabajador." }, 404);
            if (!p.Rpci.Suscrito) return J(new { suscrito = false, message = NoSuscrito }, 404);
            p.Rpci.Suscrito = false;
            st.tramites.Add(new Tramite { Folio = st.Folio("RPCI"), Tipo = "cancelacionRpci", Curp = p.Curp });
            return J(new { suscrito = false, message = "Se canceló tu suscripción al programa RECI." });
        });

        const string rep = "/msreci-reportes/api/reporte/";
        r.Get(H, rep + "infoTrabajador/{nss}", q =>
        {
            var (p, error) = Suscrito(st, q.R("nss"));
            if (p == null) return error;
            var origen = DateTime.Today.AddMonths(-1);
            return J(new
            {
                message = "", nombre = p.Nombre, apellidoPaterno = p.PrimerApellido, apellidoMaterno = p.SegundoApellido, nss = p.Nss, curp = p.Curp,
                datosOriginacion = new { fechaEmisionReporte = DateTime.Today.ToString("dd/MM/yyyy"), mesOrigen = Store.Meses[origen.Month - 1], anioOrigen = origen.Year.ToString() },
                informacionLaboral = p.Rpci.Patrones.Select(x => new { razonSocial = x.RazonSocial, registroPatronal = x.RegistroPatronal,
                                                                       entidadFederativa = x.EntidadFederativa, dias = x.Dias, salarioBase = x.SalarioBase })
            });
        });
        r.Get(H, rep + "correo/{nss}", q =>
        {
            var (p, error) = Suscrito(st, q.R("nss"));
            if (p == null) return error;
            st.correos.Add(new Correo { Tipo = "RPCI", Para = p.Correo, Detalle = $"Reporte RPCI de {p.Nss}" });
            return J(new { message = "" });
        });
        r.Get(H + " reports.example", rep + "pdf/{nss}", q =>
        {
            var (p, error) = Suscrito(st, q.R("nss"));
            if (p == null) return error;
            var origen = DateTime.Today.AddMonths(-1);
            var lineas = new List<string> { "REPORTE RPCI", $"{p.NombreCompleto}", $"NSS {p.Nss}   CURP {p.Curp}",
                                            $"Periodo: {Store.Meses[origen.Month - 1]} {origen.Year}" };
            lineas.AddRange(p.Rpci.Patrones.Select(x => $"{x.RazonSocial} ({x.RegistroPatronal}) {x.EntidadFederativa}: {x.Dias} días, salario base {x.SalarioBase}"));
            return Pdf(MakePdf(lineas.ToArray()));
        });
        r.Get(H, rep + "notificaciones/{nss}", q =>
        {
            var p = st.PorNss(q.R("nss"));
            if (p == null) return J(new { nss = q.R("nss"), notificaciones = Array.Empty<object>(), message = "No se encontró información del trabajador." }, 404);
            var origen = DateTime.Today.AddMonths(-1);
            var lista = p.Rpci.Suscrito
                ? new[] { new { fecha = DateTime.Today.ToString("dd/MM/yyyy"), mensaje = $"Tu reporte RPCI de {Store.Meses[origen.Month - 1]} {origen.Year} está disponible." } }
                : Array.Empty<object>();
            return J(new { nss = p.Nss, notificaciones = lista, message = "" });
        });
    }

    static (Persona, IResult) Suscrito(Store st, string nss)
    {
        var p = st.PorNss(nss);
        if (p == null) return (null, J(new { message = $"No se encontró información del trabajador con NSS {nss}." }, 404));
        if (!p.Rpci.Suscrito) return (null, J(new { message = NoSuscrito }, 404));
        return (p, null);
    }
}
