// Stand-in for the institute's REST services (not the real service): HPV results
// (msvph-consulta-apmid-prod.cloudapps.drarono.gob.mx), the disability-census API (api.example:
// catalogues, surveys, RENAPO), the home carousel and magazines CMS, the certificate of no
// entitlement (mobile-api.example) and the store-version look-up.
using System.Text.Json.Nodes;
using static PelbeRen.Servicios.Http;

namespace PelbeRen.Servicios;

static class Otros
{
    public static void Map(Rutas r)
    {
        var st = r.St;
        // ---- HPV ----
        const string vph = "msvph-consulta-apmid-prod.cloudapps.drarono.gob.mx";
        r.Get(vph, "/msvph-consulta/v1/vph/validanss/{nss}", q =>
        {
            var p = st.PorNss(q.R("nss"));
            if (p == null) return J(new { numFolio = (string)null, resultado = 2, resultadoStr = "El NSS proporcionado no se encuentra registrado.", resultadoPDF = (string)null }, 404);
            if (p.Vph.Count == 0) return J(new { numFolio = (string)null, resultado = 1, resultadoStr = "No se encontraron resultados de la prueba de VPH para el NSS proporcionado.", resultadoPDF = (string)null });
            var ultimo = p.Vph.OrderByDescending(x => x.Fecha).First();
            return J(new { numFolio = ultimo.Folio, resultado = 0, resultadoStr = $"Se encontraron {p.Vph.Count} resultado(s) de la prueba de VPH.", resultadoPDF = (string)null });
        });
        r.Get(vph, "/msvph-consulta/v1/vph/resultado/historico", q =>
        {
            var p = st.PorNss(q.Q("refNss"));
            if (p == null) return J(Array.Empty<object>(), 404);
            return J(p.Vph.OrderByDescending(x => x.Fecha).Select(x => new { desTipoEstudio = x.Estudio, fecTomaMuestra = x.Fecha, resultado = x.Resultado, numFolio = x.Folio }));
        });
        r.Get(vph, "/msvph-consulta/v1/vph/detalleresultado/{folio}", q =>
        {
            var (p, v) = st.personas.SelectMany(x => x.Vph.Select(y => (x, y))).FirstOrDefault(x => x.y.Folio == q.R("folio"));
            if (v == null) return J(new { numFolio = q.R("folio"), resultado = 2, resultadoStr = "<p>No se encontró el folio solicitado.</p>", resultadoPDF = (string)null }, 404);
            bool positivo = v.Resultado == "POSITIVO";
            var html = $"<p>Estudio: {v.Estudio}. Toma de muestra: {v.Fecha}.</p><p>Resultado: {v.Resultado}.</p>" +
                       (positivo ? "<p>Acude a tu Unidad de Medicina Familiar para tu seguimiento.</p>" : "<p>Repite la prueba en 5 años.</p>");
            return J(new { numFolio = v.Folio, resultado = positivo ? 1 : 0, resultadoStr = html,
                           resultadoPDF = Convert.ToBase64String(MakePdf("RESULTADO DE LA PRUEBA DE VPH", p.NombreCompleto, $"Folio {v.Folio}", $"Fecha {v.Fecha}", $"Resultado: {v.Resultado}")) });
        });

        // ---- disability census on api.example (its person and validity routes are mapped with their hosts) ----
        const string api = "api.example";
        r.Get(api, "/Instituciones/api/catalogos/get-instituciones", q => Listado(st.D.Instituciones));
        r.Get(api, "/Escolaridad/api/catalogos/get-escolaridades", q => Listado(st.D.Escolaridades));
        r.Get(api, "/Parentescos/api/catalogos/get-parentescos", q => Listado(st.D.Parentescos));
        r.Get(api, "/api/encuestas/get-encuesta-existente", q =>
        {
            var e = st.encuestas.LastOrDefault(x => S(x, "CurpDiscapacitado")?.ToUpperInvariant() == q.Q("curp")?.Trim().ToUpperInvariant());
            return J(new { Modelo = e, IsError = false, Mensaje = e == null ? "No existe una encuesta registrada para la CURP." : "", MensajeError = "" });
        });
        r.Post(api, "/api/encuestas/post-iniciar-encuesta", q =>
        {
            if (q.Body is not JsonObject o || string.IsNullOrEmpty(S(o, "CurpDiscapacitado")))
                return J(new { Modelo = (object)null, IsError = true, Mensaje = "", MensajeError = "La CURP de la persona encuestada es obligatoria." }, 400);
            var e = (JsonObject)o.DeepClone();
            e["Id"] = st.encuestas.Count + 1;
            e["EsEncuestaPendiente"] = true;
            st.encuestas.Add(e);
            return J(new { Modelo = e, IsError = false, Mensaje = "El registro se ha guardado correctamente.", MensajeError = "" });
        });
        r.Post(api, "/api/encuestas/post-actualizar-respuesta", q =>
        {
            var e = Encuesta(st, S(q.Body, "Id"));
            if (e == null) return J(new { Modelo = (object)null, IsError = true, Mensaje = "", MensajeError = "No existe la encuesta indicada." }, 404);
            if (N(e, "EncuestaRespuestas") is not JsonArray lista) e["EncuestaRespuestas"] = lista = new JsonArray();
            foreach (var x in lista.OfType<JsonObject>().Where(x => S(x, "Pregunta") == S(q.Body, "Pregunta")).ToList()) lista.Remove(x);
            lista.Add(q.Body.DeepClone());
            return J(new { Modelo = e, IsError = false, Mensaje = "La respuesta se actualizó correctamente.", MensajeError = "" });
        });
        r.Get(api, "/api/encuestas/get-close-encuesta", q =>
        {
            var e = Encuesta(st, q.Q("encuestaId"));
            if (e == null) return J(new { Modelo = false, IsError = true, Mensaje = "", MensajeError = "No existe la encuesta indicada." }, 404);
            e["EsEncuestaPendiente"] = false;
            return J(new { Modelo = true, IsError = false, Mensaje = "La encuesta fue finalizada correctamente.", MensajeError = "" });
        });
        r.Post(api, "/api/encuestas/post-close-encuesta-completa", q =>
        {
            if (q.Body is not JsonObject o || string.IsNullOrEmpty(S(o, "CurpDiscapacitado")))
                return J(new { Modelo = (object)null, IsError = true, Mensaje = "", MensajeError = "La CURP de la persona encuestada es obligatoria." }, 400);
            var previa = Encuesta(st, S(o, "Id"));
            var e = (JsonObject)o.DeepClone();
            if (previa != null) st.encuestas[st.encuestas.IndexOf(previa)] = e; else { e["Id"] = st.encuestas.Count + 1; st.encuestas.Add(e); }
            e["EsEncuestaPendiente"] = false;
            return J(new { Modelo = e, IsError = false, Mensaje = "La encuesta fue registrada y finalizada correctamente.", MensajeError = "" });
        });
        r.Get(api, "/api-renapo/v1/curps/{curp}", q =>
        {
            var p = st.PorCurp(q.R("curp"));
            return p == null
                ? J(new { codigo = "404", descripcion = "La CURP no se encuentra registrada en RENAPO.", estatus = "FAIL", persona = (object)null }, 404)
                : J(new { codigo = "0", descripcion = "", estatus = "OK", persona = new { fechaNacimiento = p.FechaNacimiento, nombre = p.Nombre,
                          nss = p.Nss ?? "", primerApellido = p.PrimerApellido, segundoApellido = p.SegundoApellido, sexo = p.Sexo } });
        });

        // ---- carousel and magazines ----
        r.Get("carousel-cms.example", "/apmid-cms/v1/carrusel/consultarCarrusels", q =>
        {
            var hoy = DateTime.Today.ToString("yyyy-MM-dd");
            return J(st.D.Carrusel.Where(c => string.CompareOrdinal(c.Desde, hoy) <= 0 && string.CompareOrdinal(hoy, c.Hasta) <= 0)
                .Select(c => new { idCarrusel = c.Id, url = c.Url, idImagen = c.Imagen, imgOut = c.Img,
                                   funcionalidadDto = new { idFuncionalidad = c.Funcionalidad, nombreFuncionalidad = c.NombreFuncionalidad } }));
        });
        r.Get("revistas.example", "/mscmov-cmsrevista/apmid-cms/v1/revista/consultarRevistas", q =>
            J(st.D.Revistas.OrderByDescending(x => x.Anio).ThenByDescending(x => Array.IndexOf(Store.Meses, x.Mes))
                .Select(x => new { idRevista = x.Id, edicion = x.Edicion, mes = x.Mes, anio = x.Anio, descripcion = x.Descripcion, link = x.Link, imgOut = x.Img })));

        // ---- certificate of no entitlement ----
        const string ws = "/mscmov-derechohabiencia-rest/derechohabiencia/v1/ws/";
        r.Get("mobile-api.example", ws + "obtenerConstanciaExpose", q =>
        {
            var curp = q.Q("curp")?.Trim().ToUpperInvariant() ?? "";
            if (curp.Length != 18) return J(new { message = "La CURP no tiene un formato válido." }, 400);
            var p = st.PorCurp(curp);
            if (p != null && p.ConDerechoSm == "SI")
                return J(new { message = "La persona cuenta con vigencia de derechos; no procede la constancia de no derechohabiencia." }, 409);
            return Pdf(MakePdf("CONSTANCIA DE NO DERECHOHABIENCIA", $"{q.Q("nombre")} {q.Q("apPaterno")} {q.Q("apMaterno")}",
                               $"CURP {curp}   Fecha de nacimiento {q.Q("fecNacimiento")}   Sexo {q.Q("sexo")}   Entidad {q.Q("desEntidadNac")}",
                               $"NSS: {q.Q("nss")}", $"Fecha de emisión: {DateTime.Today:dd/MM/yyyy}"));
        });
        r.Get("mobile-api.example", ws + "consultaVigencia/{curp?}", q =>
        {
            var p = st.PorCurp(q.R("curp") ?? q.Q("curp"));
            return p == null ? J(new { message = "No se encontró información para la CURP." }, 404)
                             : J(new { curp = p.Curp, nss = st.TitularDe(p).Nss, conDerechoSm = p.ConDerechoSm == "SI" ? "SI" : "NO" });
        });
    }

    static IResult Listado(List<string> nombres) =>
        J(new { Lista = nombres.Select((d, i) => new { Id = i + 1, Descripcion = d }), IndicePagina = 1, RegistrosPagina = nombres.Count,
                RegistrosConsulta = nombres.Count, Mensaje = "", IsError = false, MensajeError = "" });

    static JsonObject Encuesta(Store st, string id) => st.encuestas.FirstOrDefault(x => S(x, "Id") == id?.Trim());
}
