// Stand-in for the institute's REST services (not the real service): the family-violence services —
// user record, detection survey (9 Sí/No questions) and degree survey (19 questions, answers 3-6),
// their scoring, events, and the directory of help centres. The same paths are answered on every
// host the app uses for them (vfam.drarono.gob.mx, the msvfam-* hosts and the *.example ones).
using System.Text.Json.Nodes;
using static PelbeRen.Servicios.Http;

namespace PelbeRen.Servicios;

static class Violencia
{
    const string H = "vfam.drarono.gob.mx msvfam-cuestionario.drarono.gob.mx msvfam-evaluacion-directorio.drarono.gob.mx " +
                     "vfam.example directorio.example directorio-api.example cuestionario.example usuario.example";
    const string Cue = "/msv-cuestionario/v1/encuesta/";
    const string Usu = "/msv-usuario/v1/usuario/";
    const string Eva = "/msv-evaluacion-directorio/v1/";

    public static void Map(Rutas r)
    {
        var st = r.St;
        r.Get(H, Cue + "deteccion-violencia", q => J(new[] { Encuesta(1, "Detección de violencia", st.D.Deteccion, 1, new[] { (1, "Sí"), (2, "No") }) }));
        r.Get(H, Cue + "grado-violencia", q => J(new[] { Encuesta(2, "Grado de violencia", st.D.Grado, 10,
                                                               new[] { (3, "Nunca"), (4, "Algunas veces"), (5, "Varias veces"), (6, "Muchas veces") }) }));
        r.Get(H, Cue + "deteccion-violencia/iniciarCuestionario/{curp}", q =>
        {
            var curp = q.R("curp")?.Trim().ToUpperInvariant();
            var reg = Ultimo(st, curp);
            if (reg == null || reg.Estatus != 1)
                st.registrosVF.Add(reg = new RegistroVF { Id = st.registrosVF.Count + 1, Curp = curp, Estatus = 1 });
            return J(Info(reg));
        });
        r.Post(H, Cue + "deteccion-violencia/enviarRespuestas", q =>
        {
            var curp = q.B("curp")?.Trim().ToUpperInvariant();
            var reg = PorId(st, q.B("idRegistroCuestionario")) ?? Ultimo(st, curp);
            if (reg == null || reg.Estatus != 1)
                st.registrosVF.Add(reg = new RegistroVF { Id = st.registrosVF.Count + 1, Curp = curp, Estatus = 1 });
            foreach (var (id, resp) in Respuestas(q.Body)) reg.Deteccion[id] = resp;
            if (I(q.Body, "idEntidad") is int e && e > 0)
            {
                reg.Entidad = e;
                reg.NombreEntidad = st.EstadoNombre(e.ToString("D2"));
            }
            if (I(q.Body, "idLocalidad") is int l && l > 0)
            {
                reg.Localidad = l;
                reg.NombreLocalidad = st.MunicipioNombre((l / 1000).ToString("D2"), (l % 1000).ToString("D3"));
            }
            return J(Info(reg));
        });
        r.Get(H, Cue + "deteccion-violencia/obtenerCuestionario/{curp}", q =>
        {
            var reg = Ultimo(st, q.R("curp")?.Trim().ToUpperInvariant());
            return reg == null ? NoContent() : J(Info(reg));
        });
        r.Get(H, Cue + "deteccion-violencia/obtenerDatosLocCuestionario/{curp}", q =>
        {
            var reg = st.registrosVF.LastOrDefault(x => x.Curp == q.R("curp")?.Trim().ToUpperInvariant() && x.Entidad != null);
            return reg == null ? NoContent()
                : J(new { idEntidad = reg.Entidad, nombreLocalidad = reg.NombreLocalidad, nombreEntidad = reg.NombreEntidad, idLocalidad = reg.Localidad ?? 0 });
        });
        r.Post(H, Cue + "grado-violencia/enviarRespuestas", q =>
        {
            var curp = q.B("curp")?.Trim().ToUpperInvariant();
            var reg = PorId(st, q.B("idRegistroCuestionario")) ?? Ultimo(st, curp);
            if (reg == null) return J(new { curp, mensaje = "No existe un cuestionario de detección para la CURP." }, 404);
            foreach (var (id, resp) in Respuestas(q.Body)) reg.Grado[id] = resp;
            reg.Estatus = 3;
            return J(new { curp = reg.Curp, idRegistroCuestionario = reg.Id, idEstatus = reg.Estatus, mensaje = "Respuestas registradas." });
        });
        r.Post(H, "/msv-cuestionario/v1/usuario/registraEvento/{curp}", q =>
        {
            var evento = $"{q.R("curp")?.Trim().ToUpperInvariant()} {q.Q("evento")}";
            st.eventosVF.Add(evento);
            return J(new { curp = q.R("curp"), evento = q.Q("evento"), fechaHora = DateTime.Now.ToString("s") });
        });

        // User record: "message" is absent (null) when the person exists.
        r.Get(H, Usu + "existeCuestionario/{curp}", q =>
        {
            var reg = Ultimo(st, q.R("curp")?.Trim().ToUpperInvariant());
            bool abierto = reg != null && (reg.Estatus == 1 || reg.Estatus == 3 || reg.Estatus == 2 && reg.Puntos > 0);
            return Results.Text(abierto ? "true" : "false", "application/json");
        });
        r.Get(H, Usu + "{curp}", q => st.personasVF.TryGetValue(q.R("curp")?.Trim().ToUpperInvariant() ?? "", out var u)
            ? J(u) : J(new { message = $"No existe el usuario con CURP {q.R("curp")}." }, 404));
        r.Post(H, Usu + "alta", q =>
        {
            var curp = q.B("curp")?.Trim().ToUpperInvariant();
            if (string.IsNullOrEmpty(curp) || q.Body is not JsonObject o) return J(new { message = "La CURP es obligatoria." }, 400);
            if (st.personasVF.ContainsKey(curp)) return J(new { message = "El usuario ya se encuentra registrado." }, 409);
            var u = Usuario(o, null);
            u["curp"] = curp;
            st.personasVF[curp] = u;
            return J(u, 201);
        });
        r.Patch(H, Usu + "agregarContacto", q =>
        {
            var curp = q.B("curp")?.Trim().ToUpperInvariant();
            if (curp == null || !st.personasVF.TryGetValue(curp, out var u) || q.Body is not JsonObject o)
                return J(new { message = $"No existe el usuario con CURP {curp}." }, 404);
            st.personasVF[curp] = u = Usuario(o, u);
            return J(u);
        });

        // Scoring. The detection score is the number of "Sí" (1) answers.
        r.Get(H, Eva + "evaluacion/deteccion-violencia/finalizar/{id}", q =>
        {
            var reg = PorId(st, q.R("id"));
            if (reg == null) return J(new { mensaje = $"No existe el registro de cuestionario {q.R("id")}." }, 404);
            reg.Puntos = reg.Deteccion.Values.Count(v => v == 1);
            reg.Estatus = 2;
            reg.Mensaje = reg.Puntos > 0 ? "Se detectaron señales de violencia; responde la segunda encuesta." : "No se detectaron señales de violencia.";
            return J(Info(reg));
        });
        foreach (var ruta in new[] { "finalizarV2/{id}", "finalizar/{id}" })
            r.Get(H, Eva + "evaluacion/grado-violencia/" + ruta, q => Grado(st, PorId(st, q.R("id")), q.R("id")));

        // Directory of help centres. Municipality ids are state*1000 + municipality (e.g. 9003).
        r.Get(H, Eva + "directorio/entidadesConCentrosVictimas", q =>
            J(st.D.CentrosAyuda.Select(c => c.Estado).Distinct().OrderBy(e => e)
                .Select(e => new { idEntidad = int.Parse(e), nombreEntidad = st.EstadoNombre(e) })));
        r.Get(H, Eva + "directorio/municipiosConCentrosVictimas/{id}", q =>
            J(st.D.CentrosAyuda.Where(c => Entidad(q.R("id")) == c.Estado).Select(c => c.Municipio).Distinct().OrderBy(m => m)
                .Select(m => new { idMunicipio = IdMunicipio(Entidad(q.R("id")), m), nombreMunicipio = st.MunicipioNombre(Entidad(q.R("id")), m) })));
        r.Get(H, Eva + "directorio/localidades/{id}", q =>
            J(st.D.Municipios.Where(m => m.Estado == Entidad(q.R("id")))
                .Select(m => new { idMunicipio = IdMunicipio(m.Estado, m.Cve), nombreMunicipio = m.Nombre })));
        r.Get(H, Eva + "directorio/centroAtencionVictima", q =>
            J(st.D.CentrosAyuda.Where(c => IdMunicipio(c.Estado, c.Municipio).ToString() == q.Q("idMunicipio")?.Trim())
                .Select(c => new { idCentroAtencion = c.Id, institucion = c.Institucion, nombreServicio = c.Servicio, direccion = c.Direccion,
                                   codigoPostal = c.Cp, telefonos = c.Telefonos, diasAtencion = c.Dias, horario = c.Horario,
                                   latitud = c.Latitud, longitud = c.Longitud })));
    }

    static string Entidad(string id) => int.TryParse(id, out var i) ? i.ToString("D2") : null;
    static int IdMunicipio(string estado, string mun) => int.Parse(estado) * 1000 + int.Parse(mun);
    static RegistroVF Ultimo(Store st, string curp) => st.registrosVF.LastOrDefault(x => x.Curp == curp);
    static RegistroVF PorId(Store st, string id) => int.TryParse(id?.Trim('/'), out var i) ? st.registrosVF.FirstOrDefault(x => x.Id == i) : null;

    static IEnumerable<(int, int)> Respuestas(JsonNode body) =>
        (N(body, "listRespuestaInDTO") as JsonArray ?? new JsonArray()).OfType<JsonObject>()
            .Where(x => I(x, "idCuestionario") != null && I(x, "idRespuesta") != null)
            .Select(x => (I(x, "idCuestionario").Value, I(x, "idRespuesta").Value));

    static JsonObject Usuario(JsonObject o, JsonObject previo)
    {
        var u = previo == null ? new JsonObject() : (JsonObject)previo.DeepClone();
        foreach (var k in new[] { "curp", "correo", "nombre", "telefonoCasa", "telefonoCelular", "observaciones", "sexo", "edad", "derechoHabiente" })
        {
            var v = N(o, k);
            if (v != null || !u.ContainsKey(k)) u[k] = v?.DeepClone();
        }
        u.Remove("message");
        return u;
    }

    /// <summary>A questionnaire: one group per violence type; ids numbered from the first id in order.</summary>
    static object Encuesta(int tipo, string nombre, List<GrupoPreguntas> grupos, int primerId, (int id, string texto)[] opciones)
    {
        int id = primerId;
        return new
        {
            tipoCuestionario = new { idTipoCuestionario = tipo, tipoCuestionario = nombre },
            cuestionarioViolencia = grupos.Select(g => new
            {
                tipoViolencia = new { idTipoViolencia = g.Tipo, tipoViolencia = g.Nombre },
                preguntas = g.Preguntas.Select(p => new
                {
                    idCuestionario = id++, pregunta = p, preguntaAbierta = (string)null,
                    respuestas = opciones.Select(o => new { idRespuesta = o.id, descripcion = o.texto })
                }).ToList()
            }).ToList()
        };
    }

    static object Info(RegistroVF r) => new
    {
        idRegistroCuestionario = r.Id, idEstatus = r.Estatus, fechaHora = r.FechaHora.ToString("s"), curp = r.Curp,
        puntosDeteccionViolencia = r.Puntos, indiceSeveridadViolenciaPareja = r.Indice, mensaje = r.Mensaje,
        idEntidad = r.Entidad, nombreEntidad = r.NombreEntidad, idLocalidad = r.Localidad, nombreLocalidad = r.NombreLocalidad
    };

    /// <summary>Degree result: per type, points = sum of (answer - 3); severity 0-3 by share of the maximum.</summary>
    static IResult Grado(Store st, RegistroVF reg, string id)
    {
        if (reg == null) return J(new { mensaje = $"No existe el registro de cuestionario {id}." }, 404);
        int siguiente = 10;
        var resultados = st.D.Grado.Select(g =>
        {
            var ids = Enumerable.Range(siguiente, g.Preguntas.Count).ToList();
            siguiente += g.Preguntas.Count;
            int puntos = ids.Sum(i => reg.Grado.TryGetValue(i, out var v) ? Math.Clamp(v - 3, 0, 3) : 0), max = 3 * ids.Count;
            int indice = puntos == 0 ? 0 : puntos * 3 <= max ? 1 : puntos * 3 <= 2 * max ? 2 : 3;
            return new
            {
                idResultadoCuestionario = reg.Id * 10 + g.Tipo, idRegistroCuestionario = reg.Id, tipoViolencia = new { idTipoViolencia = g.Tipo, tipoViolencia = g.Nombre },
                fechaHora = DateTime.Now.ToString("s"), totalPuntos = puntos, totalPuntosDisponibles = max, indiceSeveridad = indice,
                mensaje = indice == 0 ? "Sin violencia" : indice == 1 ? "Violencia leve" : indice == 2 ? "Violencia moderada" : "Violencia severa"
            };
        }).ToList();
        reg.Indice = resultados.Max(x => x.indiceSeveridad);
        reg.Estatus = 4;
        reg.Mensaje = reg.Indice switch
        {
            0 => "No se identificó violencia en tu relación de pareja.",
            1 => "Se identificó violencia leve en tu relación de pareja. Acércate a un centro de atención.",
            2 => "Se identificó violencia moderada en tu relación de pareja. Busca apoyo en un centro de atención.",
            _ => "Se identificó violencia severa en tu relación de pareja. Pide ayuda de inmediato; llama al 911 si estás en peligro."
        };
        return J(new { idRegistroCuestionario = reg.Id, idEstatus = reg.Estatus, fechaHora = DateTime.Now.ToString("s"), curp = reg.Curp,
                       puntosDeteccionViolencia = reg.Puntos, indiceSeveridadViolenciaPareja = reg.Indice, mensaje = reg.Mensaje, resultados });
    }
}
