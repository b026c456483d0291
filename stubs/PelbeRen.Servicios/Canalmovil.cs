// Stand-in for the institute's REST services (not the real service): canalmovil.drarono.gob.mx —
// white list and ARCO, NSS by CURP, catalogues, assigned clinic, clinic registration and change,
// NSS assignment, validity, e-mails, contribution weeks (v3), phone token and photo.
using System.Globalization;
using System.Text.RegularExpressions;
using static PelbeRen.Servicios.Http;

namespace PelbeRen.Servicios;

static class Canalmovil
{
    const string H = "canalmovil.drarono.gob.mx";

    public static void Map(Rutas r)
    {
        var st = r.St;
        // NSS by CURP, also the ARCO request (the disability module asks api.example for the same route).
        r.Get(H + " api.example", "/apimobile-listablanca/v3/derechohabientes/{curp}", q => NssPorCurp(st, q));
        r.Get(H, "/mscmov-blanca-borrar-arco/v1/amt/obtenerListaBlanca/{curp}", q =>
        {
            var p = st.PorCurp(q.R("curp"));
            if (p == null || !st.listaBlanca.TryGetValue(p.Curp, out var correo)) return J(Array.Empty<object>());
            return J(new[] { new { cveCurp = p.Curp, nomNombre = p.Nombre, refApellidoPaterno = p.PrimerApellido, refApellidoMaterno = p.SegundoApellido,
                fecNacimiento = p.FechaNacimiento, numNss = p.Nss, desEmail = correo, fecBaja = (string)null,
                fecAlta = DateTime.Today.AddMonths(-6).ToString("yyyy-MM-dd"), arco = p.Arco } });
        });
        r.Delete(H, "/msv-lista-blanca/v1/amt/eliminarRegistroListaBlanca/{curp}", q =>
            st.listaBlanca.Remove(q.R("curp")?.Trim().ToUpperInvariant() ?? "")
                ? J(new { code = "200", description = "Registro eliminado de la lista blanca." })
                : J(new { code = "404", description = "La CURP no se encuentra en la lista blanca." }, 404));

        // Catalogues and clinics.
        r.Get(H, "/apimobile-catalogos/v3/umfs", q => q.Q("tipoOperacion") == "consultarParaAltaCambioUmf" ? Inmuebles(st, q) : UmfsPorCp(st, q));
        r.Get(H, "/apimobile-catalogos/v3/colonias", q =>
        {
            var list = st.D.Colonias.Where(c => c.Cp == q.Q("cp")?.Trim()).ToList();
            return list.Count == 0 ? NoContent()
                : J(list.Select(c => new { cveColonia = c.Cve, descripcion = c.Nombre, cveEstado = c.Estado, cveMunicipio = c.Municipio }));
        });
        r.Get(H, "/apimobile-catalogos/v3/estados", q =>
            J(st.D.Estados.Select((e, i) => new { cveEstado = (i + 1).ToString("D2"), descripcion = e })));
        r.Get(H, "/apimobile-catalogos/v3/municipios", q =>
        {
            var list = st.D.Municipios.Where(m => m.Estado == q.Q("cveEntidad")?.Trim()).ToList();
            return list.Count == 0 ? NoContent() : J(list.Select(m => new { cveMunicipio = m.Cve, descripcion = m.Nombre }));
        });

        // Assigned clinic; NSS assignment, clinic registration and change; procedure check.
        r.Get(H, "/apimobile-derechohabiente/v3/derechohabientes/{nss}", q =>
        {
            var p = st.PorNss(q.R("nss"));
            if (p == null) return NoContent();
            var c = st.ClinicaDe(p);
            return c == null ? J(new { clave = "", nombre = "", domicilio = "", latitud = "", longitud = "" })
                : J(new { clave = c.Clave, nombre = c.Nombre, domicilio = c.Domicilio, latitud = c.Latitud, longitud = c.Longitud,
                          consultorio = st.ConsultorioDe(p), turno = Store.TurnoNombre(st.TurnoDe(p)) });
        });
        r.Post(H, "/apimobile-derechohabiente/v3/derechohabientes/{id}", q => q.Q("tipoOperacion") switch
        {
            "asignarNSS" => AsignarNss(st, q),
            "asignarClinica" => Clinica(st, q, true),
            "cambiarClinica" => Clinica(st, q, false),
            _ => J(new { code = "400", description = "tipoOperacion no reconocida." }, 400)
        });
        r.Post(H, "/apimobile-tramite/v3/tramites/{tramite}", q => ValidarTramite(st, q));

        // E-mails (the app counts only a 204 as sent); validity.
        r.Post(H, "/apimobile-utilerias/v3/utilerias", q =>
        {
            var p = st.PorCurp(q.B("curp"));
            var contacto = q.B("contacto");
            if (q.Q("tipoOperacion") == "enviarVigencia")
            {
                var t = st.PorNss(q.B("nss"));
                if (t == null || p == null || st.TitularDe(p) != t) return J(new { code = "404", description = "El NSS y la CURP no corresponden a un derechohabiente." }, 404);
                if (!EsCorreo(contacto)) return J(new { code = "400", description = "El correo electrónico no es válido." }, 400);
                st.correos.Add(new Correo { Tipo = "Vigencia", Para = contacto, Detalle = $"{p.Curp} {p.ConDerechoSm ?? "NO"}" });
                return NoContent();
            }
            if (p == null || string.IsNullOrEmpty(p.Nss)) return J(new { code = "404", description = "La CURP no tiene un NSS asignado." }, 404);
            var otro = st.PorCorreo(contacto);
            if (otro != null && otro != p)
                return J(new { code = "409", description = "El correo electrónico que capturó ya se encuentra registrado en el Instituto relacionado a una CURP distinta a la capturada." }, 409);
            if (!EsCorreo(contacto)) return J(new { code = "400", description = "El correo electrónico no es válido." }, 400);
            st.correos.Add(new Correo { Tipo = "NSS", Para = contacto, Detalle = $"{p.Curp} {p.Nss}" });
            return NoContent();
        });
        r.Get(H, "/apimobile-vigencia/v3/derechohabientes/{nss}", q =>
        {
            var t = st.PorNss(q.R("nss"));
            var p = q.Q("curp") == null ? t : st.PorCurp(q.Q("curp"));
            if (t == null || p == null || st.TitularDe(p) != t) return J(new { code = "404", description = "No se encontró el derechohabiente." }, 404);
            var si = p.ConDerechoSm == "SI";
            return J(new { nss = t.Nss, curp = p.Curp, conDerechoSm = si ? "SI" : "NO",
                           vigenteHasta = (si ? DateTime.Today.AddMonths(2) : DateTime.Today.AddMonths(-1)).ToString("dd/MM/yyyy") });
        });

        // Facilities around a point.
        r.Get(H, "/apiMobile/v1/inmuebles", q => Instalaciones(st, q));

        // Contribution weeks, v3: a token, then the report request (sent by e-mail).
        const string sc = "/mscmov-semcotizadas/msamid-semanascotizadas/v3/certificacion/";
        r.Post(H, sc + "getToken", q =>
        {
            var token = Guid.NewGuid().ToString("N");
            st.tokensSemanas.Add(token);
            return J(new { token, clave = "00", mensaje = "" });
        });
        r.Post(H, sc + "consultaSemanas", q =>
        {
            if (q.H("token") == null || !st.tokensSemanas.Remove(q.H("token"))) return J(new { clave = "401", mensaje = "Token no válido." }, 401);
            var p = st.PorNss(q.B("nss"));
            if (p == null || p.Curp != q.B("curp")?.Trim().ToUpperInvariant())
                return J(new { clave = "02", mensaje = "No se encontró información con los datos proporcionados." });
            if (!EsCorreo(q.B("correo"))) return J(new { clave = "03", mensaje = "Registra un correo electrónico válido para recibir tu reporte." });
            st.correos.Add(new Correo { Tipo = "SemanasCotizadas", Para = q.B("correo"), Detalle = $"{p.Nss} {p.Semanas} semanas, detalle {q.B("conDetalle")}" });
            return J(new { clave = "00", mensaje = $"Tu reporte de semanas cotizadas fue enviado a {q.B("correo")}." });
        });

        // Phone token, registered phone and photo (paths as ServiciosRest builds them).
        r.Post(H, "/apimobile-token/v3/tokens", q =>
        {
            var id = q.B("identificador")?.Trim();
            if (id == null || !Regex.IsMatch(id, @"^\+52\d{10}$"))
                return J(new { code = "400", description = "El siguiente atributo no tiene un formato valido: [identificador]" }, 400);
            var codigo = Random.Shared.Next(0, 1000000).ToString("D6");
            st.sms.RemoveAll(s => s.Identificador == id);
            st.sms.Add(new Sms { Identificador = id, Codigo = codigo, Expira = DateTime.Now.AddMinutes(10) });
            return J(new { identificador = id, token = Guid.NewGuid().ToString("N") }, 201);
        });
        r.Get(H, "/apimobile-token/v3/tokens/{codigo}", q =>
        {
            var codigo = q.R("codigo");
            var id = q.Q("identificador")?.Trim().Replace(' ', '+');
            if (!Regex.IsMatch(codigo ?? "", @"^\d{6}$"))
                return J(new { code = "400", description = "El siguiente atributo no tiene un formato valido: [token]" }, 400);
            var s = st.sms.LastOrDefault(x => x.Identificador == id);
            if (s == null || s.Codigo != codigo) return J(new { code = "400", description = "El token no es valido" }, 400);
            if (s.Expira < DateTime.Now) return J(new { code = "410", description = "El token ha expirado" }, 410);
            var p = st.PorCurp(q.Q("curp"));
            if (p == null) return J(new { code = "404", description = "La CURP no se encuentra registrada." }, 404);
            st.sms.Remove(s);
            p.Telefono = id;
            st.tramites.Add(new Tramite { Folio = st.Folio("TEL"), Tipo = "registrarTelefono", Curp = p.Curp, Detalle = id });
            return NoContent();
        });
        r.Get(H, "/apimobile-derechohabiente/v3/telefonos/{curp}", q =>
        {
            var p = st.PorCurp(q.R("curp"));
            return p?.Telefono == null ? NoContent() : J(new { curp = p.Curp, numTelefono = p.Telefono, correoElectronico = p.Correo });
        });
    }

    /// <summary>NSS by CURP. One body serves both readers: ServiceClient (persona present = found,
    /// otherwise description) and ServicioNSSDataService ("FAIL" + persona, or code 500).</summary>
    static IResult NssPorCurp(Store st, Req q)
    {
        var curp = q.R("curp")?.Trim().ToUpperInvariant() ?? "";
        var correo = q.Q("correo")?.Trim();
        if (curp.Length != 18) return J(new { code = 500, description = "La CURP no tiene un formato válido.", reasonPhrase = "Bad Request" }, 400);
        var p = st.PorCurp(curp);
        if (p == null) return J(new { code = 500, description = $"No se encontró información para la CURP {curp}.", reasonPhrase = "Not Found" }, 404);
        var otro = st.PorCorreo(correo);
        if (otro != null && otro != p)
            return J(new { code = 500, description = "El correo electrónico que capturó ya se encuentra registrado en el Instituto relacionado a una CURP distinta a la capturada.", reasonPhrase = "Conflict" }, 409);
        if (EsCorreo(correo))
        {
            p.Correo ??= correo;
            st.listaBlanca[p.Curp] = correo;
        }
        if (string.IsNullOrEmpty(p.Nss))
            return J(new { code = 404, description = "La persona no cuenta con NSS", reasonPhrase = "Not Found",
                // ServiceClient reads a body without "persona" as a bare Persona: the person's data beside description.
                fechaNacimiento = p.FechaNacimiento, nombre = p.Nombre, primerApellido = p.PrimerApellido, segundoApellido = p.SegundoApellido, sexo = p.Sexo,
                respuesta = new { codigo = 404, descripcion = "La persona no cuenta con NSS", estatus = "FAIL",
                    persona = new { fechaNacimiento = p.FechaNacimiento, nombre = p.Nombre, nss = Array.Empty<string>(), primerApellido = p.PrimerApellido,
                                    segundoApellido = p.SegundoApellido, sexo = p.Sexo } } }, 404);
        return J(new { codigo = 0, descripcion = "", estatus = "OK",
            persona = new { nss = p.Nss, nombre = p.Nombre, primerApellido = p.PrimerApellido, segundoApellido = p.SegundoApellido,
                            fechaNacimiento = p.FechaNacimiento, sexo = p.Sexo, curp = p.Curp, correo = p.Correo,
                            idAsignacionNss = p.IdAsignacionNss, idPersona = p.IdPersona } });
    }

    static IResult UmfsPorCp(Store st, Req q)
    {
        var list = st.ClinicasPorCp(q.Q("cp")?.Trim());
        return list.Count == 0 ? NoContent()
            : J(list.Select(c => new { id = c.Id, nombre = c.Nombre, latitud = c.Latitud, longitud = c.Longitud, domicilio = c.Domicilio, clave = c.Clave, telefono = c.Telefono }));
    }

    /// <summary>Clinics with consultorios for a registration or change: the municipality's, else the state's.</summary>
    static IResult Inmuebles(Store st, Req q)
    {
        string edo = q.Q("cveEntidad")?.Trim(), mun = q.Q("cveMunicipio")?.Trim();
        var list = st.D.Clinicas.Where(c => c.Estado == edo && c.Municipio == mun && c.Consultorios.Count > 0).ToList();
        if (list.Count == 0) list = st.D.Clinicas.Where(c => c.Estado == edo && c.Consultorios.Count > 0).ToList();
        if (list.Count == 0) return NoContent();
        return J(list.Select(c => new
        {
            id = c.Id, key = new[] { c.Clave }, direccion = c.Domicilio, latitude = c.Latitud, longitude = c.Longitud,
            nombre = c.Nombre, tipo = "UMF", telefono = c.Telefono,
            turnos = c.Consultorios.Select(u => new { consultorio = u.Nombre, descripcion = Store.TurnoNombre(u.Turno), idConsultorio = u.Id,
                                                      idTurno = Store.TurnoId(u.Turno), idUmfConsultorioTurnoMedico = u.Id })
        }));
    }

    static IResult ValidarTramite(Store st, Req q)
    {
        var p = st.PorCurp(q.B("curp"));
        var tramite = q.R("tramite");
        if (p == null) return J(new { description = "No se encontró información para la CURP capturada." }, 404);
        if (string.IsNullOrEmpty(p.Nss) && p.Titular == null) return J(new { description = "La persona no cuenta con NSS" }, 409);
        bool tiene = st.ClinicaDe(p) != null;
        if (tramite == "validarTramiteAltaClinica" && tiene)
            return J(new { description = "Ya cuentas con una clínica asignada; realiza el trámite de cambio de clínica." }, 409);
        if (tramite == "validarTramiteCambioClinica" && !tiene)
            return J(new { description = "No cuentas con una clínica asignada; realiza el trámite de alta de clínica." }, 409);
        if (tramite != "validarTramiteAltaClinica" && tramite != "validarTramiteCambioClinica")
            return J(new { description = $"Trámite no reconocido: {tramite}." }, 404);
        return J(new { idAsignacionNss = p.IdAsignacionNss, idParentesto = p.Titular == null ? "1" : p.Tipo.ToString(), idPersona = p.IdPersona, description = "" });
    }

    static IResult AsignarNss(Store st, Req q)
    {
        var p = st.PorCurp(q.R("id"));
        if (p == null)
            return J(new { nssAsignado = (string)null, respuesta = new { codigo = "404", descripcion = "La CURP no se encuentra registrada en RENAPO.", estatus = "FAIL" } }, 404);
        if (!string.IsNullOrEmpty(p.Nss))
            return J(new { nssAsignado = (string)null, respuesta = new { codigo = "409", descripcion = $"La CURP ya tiene asignado el NSS {p.Nss}.", estatus = "FAIL" } }, 409);
        var c = st.Clinica(q.B("cveUMF"));
        if (c == null || c.Consultorios.Count == 0)
            return J(new { nssAsignado = (string)null, respuesta = new { codigo = "400", descripcion = "Selecciona una clínica válida.", estatus = "FAIL" } }, 400);
        p.Nss = st.NuevoNss(p, c);
        p.Titular = null;
        p.Tipo = 1;
        (p.Clinica, p.Consultorio, p.Turno) = (c.Id, c.Consultorios[0].Nombre, c.Consultorios[0].Turno);
        if (EsCorreo(q.B("correo"))) p.Correo ??= q.B("correo");
        st.tramites.Add(new Tramite { Folio = st.Folio("NSS"), Tipo = "asignarNSS", Curp = p.Curp, Detalle = $"{p.Nss} {c.Nombre}" });
        return J(new { nssAsignado = p.Nss, respuesta = new { codigo = "0", descripcion = "OK", estatus = "OK" } }, 201);
    }

    static IResult Clinica(Store st, Req q, bool alta)
    {
        var p = st.PorIdAsignacion(q.R("id")) ?? st.PorIdAsignacion(q.B("idAsignacionNSS"));
        if (p == null) return J(new { folio = (string)null, code = "404", description = "No se encontró el registro del derechohabiente." }, 404);
        var (c, u) = st.Consultorio(q.B("idConsultorio"));
        if (u == null || !c.Consultorios.Contains(u)) return J(new { folio = (string)null, code = "400", description = "El consultorio seleccionado no existe." }, 400);
        var actual = st.ClinicaDe(p);
        if (alta && actual != null) return J(new { folio = (string)null, code = "409", description = "Ya cuentas con una clínica asignada." }, 409);
        if (!alta && actual == null) return J(new { folio = (string)null, code = "409", description = "No cuentas con una clínica asignada." }, 409);
        if (!alta && actual == c && st.ConsultorioDe(p) == u.Nombre && st.TurnoDe(p) == u.Turno)
            return J(new { folio = (string)null, code = "409", description = "El consultorio y turno elegidos son los que ya tienes asignados." }, 409);
        (p.Clinica, p.Consultorio, p.Turno) = (c.Id, u.Nombre, u.Turno);
        var folio = st.Folio(alta ? "ALT" : "CAM");
        st.tramites.Add(new Tramite { Folio = folio, Tipo = alta ? "asignarClinica" : "cambiarClinica", Curp = p.Curp,
                                      Detalle = $"{c.Nombre}, consultorio {u.Nombre} {Store.TurnoNombre(u.Turno)}; {q.B("calle")} {q.B("numExterior")}, CP {q.B("cp")}" });
        return J(new { folio, code = "201", description = "Trámite registrado." }, 201);
    }

    static IResult Instalaciones(Store st, Req q)
    {
        var ci = CultureInfo.InvariantCulture;
        if (!double.TryParse(q.Q("latitud"), ci, out var lat) || !double.TryParse(q.Q("longitud"), ci, out var lon))
            return J(new { estatus = "FAIL", codigo = "400", descripcion = "Coordenadas no válidas." }, 400);
        var radio = double.TryParse(q.Q("radio"), ci, out var rr) ? rr : 40;
        var todas = st.D.Instalaciones.Concat(st.D.Clinicas.Select(c => new Instalacion
            { Id = c.Id, Nombre = c.Nombre, Categoria = 2, Direccion = c.Domicilio, Cp = c.Cp, Latitud = c.Latitud, Longitud = c.Longitud, Telefono = c.Telefono }));
        var cerca = todas.Select(i => (i, km: Km(lat, lon, double.Parse(i.Latitud, ci), double.Parse(i.Longitud, ci))))
                         .Where(x => x.km <= radio).OrderBy(x => x.km)
                         .Select(x => new { id = x.i.Id, nombre = x.i.Nombre, categoria = x.i.Categoria, direccion = x.i.Direccion, cp = x.i.Cp,
                                            latitud = x.i.Latitud, longitud = x.i.Longitud, telefono = x.i.Telefono, distancia = Math.Round(x.km, 2) }).ToList();
        return J(new { estatus = "OK", codigo = cerca.Count > 0 ? "0" : "201",
                       descripcion = cerca.Count > 0 ? "" : "No existen Inmuebles para los criterios indicados.", inmuebles = cerca });
    }

    static double Km(double la1, double lo1, double la2, double lo2)
    {
        double R(double g) => g * Math.PI / 180;
        var a = Math.Pow(Math.Sin(R(la2 - la1) / 2), 2) + Math.Cos(R(la1)) * Math.Cos(R(la2)) * Math.Pow(Math.Sin(R(lo2 - lo1) / 2), 2);
        return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }
}
