// Stand-in for the institute's REST services (not the real service): chktback.drarono.gob.mx — CHKT
// login for people aged 10-19 and the questionnaire automaton (posicionEnAutomata.viewActual) that
// each navegacion POST advances with the answers it carries; and, for people aged 20 and over, the
// patients, questionnaires, cross calculations (risks), messages and reminders (ChktAdultos below).
using System.Globalization;
using System.Text.Json.Nodes;
using static PelbeRen.Servicios.Http;

namespace PelbeRen.Servicios;

static class Chkt
{
    const string H = "chktback.drarono.gob.mx";

    public static void Map(Rutas r)
    {
        var st = r.St;
        ChktAdultos.Map(r);
        r.Post(H, "/api-login/mschkt-login/v1/login", q =>
        {
            var p = st.PorCurp(q.Q("curp"));
            if (p == null) return Error($"No se encontraron datos para la CURP {q.Q("curp")}.");
            var edad = Store.Edad(Store.FechaCurp(p.Curp) ?? p.Nacimiento);
            if (edad < 10 || edad > 19) return Error("CHKT en línea para adolescentes atiende a personas de 10 a 19 años.");
            if (!EsCorreo(q.Q("email"))) return Error("El correo electrónico no es válido.");
            if (!st.chkt.TryGetValue(p.Curp, out var e))
                st.chkt[p.Curp] = e = new EstadoChkt { Curp = p.Curp, Vista = Secuencia(st, p, null)[0].Vista };
            else if (e.Vista == Fin) e.Vista = Secuencia(st, p, e)[0].Vista;   // a finished check-up starts again
            e.Email = q.Q("email").Trim().ToLowerInvariant();
            return Paciente(st, p, e);
        });
        r.Post(H, "/api-navegacion/mschkt-navegacion/v1/navegacion", q =>
        {
            if (q.Body is JsonObject o) st.chktPosts.Add((JsonObject)o.DeepClone());
            var p = st.PorCurp(S(N(q.Body, "paciente"), "cveCurp"));
            if (p == null || !st.chkt.TryGetValue(p.Curp, out var e)) return Error("No se identificó al paciente; inicia sesión nuevamente.");
            var contestado = N(q.Body, "cuestionarioContestado");
            var vista = S(contestado, "nomCuestionario") ?? S(N(q.Body, "posicionEnAutomata"), "viewActual") ?? e.Vista;
            var respuestas = new Dictionary<string, string>();
            foreach (var x in (N(contestado, "sdRespuesta") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                respuestas[S(x, "refValor") ?? ""] = S(x, "refRespuesta");
            Aplicar(st, e, p, vista, respuestas, S(q.Body, "enviarCorreo"));
            var seq = Secuencia(st, p, e);
            int i = seq.FindIndex(s => s.Vista == vista);
            e.Vista = i < 0 ? e.Vista : i + 1 < seq.Count ? seq[i + 1].Vista : Fin;
            return Paciente(st, p, e);
        });
    }

    /// <summary>The automaton's position after its last screen: no screen to show.</summary>
    const string Fin = "Fin";

    static IResult Error(string msg) => J(new { code = "500", businessMessage = msg, reasonPhrase = "Internal Server Error" }, 500);

    /// <summary>The screens for this person: the NSS notice only with an NSS, the optional ones only
    /// when chosen in the mental-health screen, the pregnancy one only for women.</summary>
    static List<PantallaChkt> Secuencia(Store st, Persona p, EstadoChkt e) =>
        st.D.Chkt.Where(s => (s.Vista != "nss_encontrado" || !string.IsNullOrEmpty(p.Nss))
                             && (s.Si == null || e != null && e.Temas.Contains(s.Si))
                             && (s.Requiere == null || e != null && e.Respuestas.GetValueOrDefault(s.Requiere) is string v && v != "0")
                             && (s.Sexo == null || s.Sexo == p.Sexo)).ToList();

    static void Aplicar(Store st, EstadoChkt e, Persona p, string vista, Dictionary<string, string> r, string enviarCorreo)
    {
        e.CorreoEnviado = false;
        foreach (var x in r) e.Respuestas[x.Key] = x.Value;
        var registro = new JsonObject { ["nomCuestionario"] = vista, ["sdRespuesta"] = new JsonArray(r.Select(x => (JsonNode)new JsonObject { ["refValor"] = x.Key, ["refRespuesta"] = x.Value }).ToArray()) };
        switch (vista)
        {
            case "Cuestionario Registro":
                if (r.TryGetValue("refTelefonoCelular", out var tel)) e.Telefono = tel;
                break;
            case "Cuestionario Salud Mental":
                e.Temas = r.Where(x => x.Value == "1").Select(x => x.Key).ToList();
                break;
            case "Pregunta Embarazo":
                e.Embarazo = r.Values.FirstOrDefault();
                break;
            case "Cuestionario IMC":
                var ci = CultureInfo.InvariantCulture;
                if (double.TryParse(r.GetValueOrDefault("peso")?.Replace(',', '.'), NumberStyles.Float, ci, out var peso)
                    && double.TryParse(r.GetValueOrDefault("estatura")?.Replace(',', '.'), NumberStyles.Float, ci, out var est) && est > 0)
                {
                    if (est > 3) est /= 100;   // centimetres
                    var imc = Math.Round(peso / (est * est), 1);
                    registro["refCalculoDeRiesgoNumerico"] = imc.ToString(ci);
                    registro["refCalculoDeRiesgo"] = imc < 18.5 ? "Bajo peso" : imc < 25 ? "Peso normal" : imc < 30 ? "Sobrepeso" : "Obesidad";
                }
                break;
            case "Cuestionario Alcoholismo":
                var puntos = r.Values.Sum(x => int.TryParse(x, out var n) ? n : 0);
                registro["refCalculoDeRiesgoNumerico"] = puntos.ToString();
                registro["refCalculoDeRiesgo"] = puntos >= 3 ? "Consumo de riesgo" : "Consumo de bajo riesgo";
                break;
            case "Mensajes Resultado":
                e.CorreoEnviado = enviarCorreo == "1";
                if (e.CorreoEnviado)
                {
                    e.FecEnvioCorreo = DateTime.Today.ToString("dd/MM/yyyy");
                    st.correos.Add(new Correo { Tipo = "CHKT", Para = e.Email, Detalle = $"Resultados CHKT de {p.Curp}" });
                }
                break;
        }
        e.Cuestionarios.RemoveAll(x => S(x, "nomCuestionario") == vista);
        e.Cuestionarios.Add(registro);
    }

    static IResult Paciente(Store st, Persona p, EstadoChkt e)
    {
        var s = st.D.Chkt.FirstOrDefault(x => x.Vista == e.Vista);
        var imc = e.Cuestionarios.FirstOrDefault(x => S(x, "nomCuestionario") == "Cuestionario IMC");
        var resumen = imc == null ? "" : $" IMC: {S(imc, "refCalculoDeRiesgoNumerico")} ({S(imc, "refCalculoDeRiesgo")}).";
        var alcohol = e.Cuestionarios.FirstOrDefault(x => S(x, "nomCuestionario") == "Cuestionario Alcoholismo");
        if (alcohol != null) resumen += $" Alcohol: {S(alcohol, "refCalculoDeRiesgo")}.";
        if (e.Temas.Count > 0) resumen += " Temas evaluados: " + string.Join(", ", e.Temas) + ".";
        return J(new
        {
            code = "200", businessMessage = "", reasonPhrase = "OK", enviarCorreo = e.CorreoEnviado ? "1" : "0",
            paciente = new
            {
                numNss = p.Nss, nomNombre = p.Nombre, refApellidoPaterno = p.PrimerApellido, refApellidoMaterno = p.SegundoApellido,
                fecNacimiento = p.Nacimiento.ToString("dd/MM/yyyy"), cveCurp = p.Curp, refEmail = e.Email, refSexo = p.Sexo,
                refTelefonoCelular = e.Telefono, fecEnvioCorreo = e.FecEnvioCorreo, sdCuestionario = e.Cuestionarios
            },
            pantalla = s == null ? null : new
            {
                cuestionario = new
                {
                    nomEncabezado = s.Encabezado, desTituloWeb = s.Titulo,
                    sdPregunta = s.Preguntas.Select(x => new
                    {
                        refContenido = x.Contenido, refNombreCampo = x.Campo,
                        sdMultirespuesta = x.Opciones.Select(o => new { refRespuesta = o[0], refValor = o[1] })
                    })
                },
                message = s.Mensaje == null ? null : new
                {
                    nomTitulo = s.Mensaje.Titulo,
                    desMensajeDerechohabiente = B64(s.Mensaje.Dh + resumen),
                    desMensajeNoDerechohabiente = B64(s.Mensaje.Nodh + resumen)
                }
            },
            posicionEnAutomata = new { viewActual = e.Vista },
            cuestionarioContestado = (object)null
        });
    }
}

// ---- CHKT for people aged 20 and over ----

/// <summary>A registered patient in the data file: diagnoses (base_cruce flags), questionnaires done
/// "hace" days ago and the answers they gave.</summary>
public class PacienteChktDato
{
    public string Curp, Estatus;
    public List<string> Diagnosticos = new();
    public List<CuestionarioHecho> Cuestionarios = new();
    public Dictionary<string, string> Respuestas = new();
}
public class CuestionarioHecho { public string Id; public int Hace; }
/// <summary>A questionnaire by its short id ("004" = 000000000000000000000004); questions as [contenido, nombre_campo].</summary>
public class CuestionarioChkt { public string Id, Titulo, Descripcion; public List<List<string>> Preguntas = new(); }
public class MensajeChktDato { public string Codigo, Titulo, Descripcion; }

/// <summary>A CHKT patient (20+) as the stand-in keeps it: its status, self-reported antecedents, the
/// answers sent to its cross record, the risks last computed from them, its questionnaire
/// completions (newest first), its reminder and lab date; the phones and address given on registration.</summary>
public class PacienteChktAdulto
{
    public string Id, CruceId, Curp, Email, Estatus, FechaRegistro, FechaAtencionLab, TelefonoCasa, TelefonoCel, Direccion;
    public bool Pd, Ph, SelMama, SelProstata, SelCr;
    public HashSet<string> Diagnosticos = new();
    public Dictionary<string, string> Respuestas = new();
    /// <summary>diabetes, ht, cancer_mama, cancer_prostata, cancer_cr → (riesgo, corte, fecha yyyyMMdd).</summary>
    public Dictionary<string, (string Riesgo, string Corte, string Fecha)> Calculos = new();
    public string FechaCalculo = "0";
    public List<JsonObject> Cuestionarios = new();
    public JsonObject Recordatorio;
}

static class ChktAdultos
{
    const string H = "chktback.drarono.gob.mx";
    const string Pac = "/api-pacientes/mschkt-pacientes/v1/pacientes";
    const string Cue = "/api-cuestionarios/mschkt-cuestionarios/v1";
    const string Cal = "/api-calculos/mschkt-calculos/v1/pacientes";
    const string Men = "/api-mensajes/mschkt-mensajes";
    static int sec = 0;
    static string NuevoId(int tipo) => $"{tipo:x4}{Interlocked.Increment(ref sec):x20}";
    static string Hoy => DateTime.Today.ToString("yyyyMMdd");

    static readonly (string Clave, string Nombre)[] Condiciones =
    {
        ("diabetes", "diabetes"), ("hipertension", "hipertensión arterial"), ("cancer_mama", "cáncer de mama"),
        ("cancer_prostata", "cáncer de próstata"), ("cancer_cr", "cáncer colorrectal")
    };

    public static void Map(Rutas r)
    {
        var st = r.St;
        foreach (var d in st.D.PacientesChkt)
        {
            var p = st.PorCurp(d.Curp);
            var a = new PacienteChktAdulto
            {
                Id = NuevoId(0xa), CruceId = NuevoId(0xc), Curp = p.Curp, Email = p.Correo, Estatus = d.Estatus ?? "statusInicial",
                FechaRegistro = DateTime.Today.AddMonths(-3).ToString("u"), Diagnosticos = d.Diagnosticos.ToHashSet(),
                Respuestas = new Dictionary<string, string>(d.Respuestas)
            };
            foreach (var c in d.Cuestionarios.OrderBy(c => c.Hace))
                a.Cuestionarios.Add(Completado(a, "000000000000000000000" + c.Id, DateTime.Now.AddDays(-c.Hace).ToString("u")));
            if (a.Respuestas.Count > 0) Calcular(st, p, a, null);
            st.chktAdultos[p.Curp] = a;
        }

        // Patient by CURP (or e-mail): not registered → data without curp, the app's cue to register.
        r.Get(H, Pac, q =>
        {
            string curp = q.Q("curp")?.Trim(), email = q.Q("email")?.Trim();
            if (string.IsNullOrEmpty(curp) && string.IsNullOrEmpty(email)) return J(new { data = (object)null, error = true, message = "Indica la CURP o el correo electrónico." }, 400);
            var a = string.IsNullOrEmpty(curp)
                ? st.chktAdultos.Values.FirstOrDefault(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase))
                : st.chktAdultos.GetValueOrDefault(curp.ToUpperInvariant());
            return J(new { data = a == null ? new JsonObject() : Paciente(st, a), error = false });
        });
        // Registration of a person in the institute's records: a new patient from the body, with a new id.
        r.Post(H, Pac, q =>
        {
            var p = st.PorCurp(q.B("curp"));
            if (p == null) return J(new { data = (object)null, error = true, message = $"No se encontraron datos para la CURP {q.B("curp")}." }, 404);
            var a = st.chktAdultos[p.Curp] = new PacienteChktAdulto
            {
                Id = NuevoId(0xa), CruceId = NuevoId(0xc), Curp = p.Curp, Email = q.B("email")?.Trim().ToLowerInvariant(), Estatus = "statusInicial",
                FechaRegistro = q.B("fecha_registro"), TelefonoCasa = q.B("telefono_casa"), TelefonoCel = q.B("telefono_cel"), Direccion = q.B("direccion")
            };
            return J(new { data = Paciente(st, a), error = false });
        });
        // The patient's next appointment booked in the stand-in (nursing / family doctor), if any.
        r.Get(H, Pac + "/{id}/citas", q =>
        {
            var a = PorId(st, q.R("id"));
            if (a == null) return NoEncontrado();
            var c = st.citas.Where(x => x.Curp == a.Curp && x.Fecha >= DateTime.Now).OrderBy(x => x.Fecha).FirstOrDefault();
            return J(new { data = c == null ? null : new { id = c.IdCita, paciente_id = a.Id, fecha = c.Fecha.ToString("yyyy-MM-ddTHH:mm:ss"),
                consultorio = c.Consultorio ?? c.Modulo, detalles = c.Motivo ?? "" } });
        });
        r.Post(H, Pac + "/{id}/recordatorios", q => Recordatorio(st, q, null));
        r.Put(H, Pac + "/{id}/recordatorios/{rid}", q => Recordatorio(st, q, q.R("rid")));
        // Lab appointment request: ?solicitar=0&fecha_atencion=yyyyMMdd.
        r.Post(H, Pac + "/{id}/csi", q =>
        {
            var a = PorId(st, q.R("id"));
            if (a == null) return NoEncontrado();
            if (!DateTime.TryParseExact(q.Q("fecha_atencion"), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                return J(new { data = (object)null, message = "fecha_atencion debe ser yyyyMMdd." }, 400);
            a.FechaAtencionLab = q.Q("fecha_atencion");
            return J(new { data = new { id = a.Id, fecha_atencion = a.FechaAtencionLab } });
        });

        r.Get(H, Cue + "/cuestionarios/{id}", q =>
        {
            var id = q.R("id") ?? "";
            var c = st.D.CuestionariosChkt.FirstOrDefault(x => id.Length == 24 && id.TrimStart('0') == x.Id.TrimStart('0'));
            if (c == null) return J(new { data = (object)null, message = "Cuestionario no encontrado." }, 404);
            return J(new { data = new { id, titulo = c.Titulo, descripcion = c.Descripcion,
                preguntas = c.Preguntas.Select((x, i) => new { id = $"{id[..20]}{i + 1:D4}", contenido = x[0], nombre_campo = x[1], tipo = "opcion", multirespuestas = Array.Empty<object>() }) } });
        });
        r.Get(H, Cue + "/pacientes/{pid}/cuestionarios/{cid}", q =>
        {
            var a = PorId(st, q.R("pid"));
            if (a == null) return NoEncontrado();
            return J(new { data = a.Cuestionarios.Where(x => S(x, "cuestionario_id") == q.R("cid")).Select(x => x.DeepClone()) });
        });
        r.Post(H, Cue + "/pacientes-cuestionarios", q =>
        {
            var a = PorId(st, q.B("paciente_id"));
            if (a == null) return NoEncontrado();
            var cid = q.B("cuestionario_id") ?? "";
            if (!st.D.CuestionariosChkt.Any(x => cid.Length == 24 && cid.TrimStart('0') == x.Id.TrimStart('0')))
                return J(new { data = (object)null, message = "Cuestionario no encontrado." }, 404);
            var pc = Completado(a, cid, q.B("ultimo_completado") ?? DateTime.Now.ToString("u"));
            a.Cuestionarios.Insert(0, pc);
            return J(new { data = pc.DeepClone() });
        });
        r.Post(H, Cue + "/pacientes-cuestionarios/{id}/resultados", q =>
        {
            var pc = st.chktAdultos.Values.SelectMany(x => x.Cuestionarios).FirstOrDefault(x => S(x, "id") == q.R("id"));
            if (pc == null) return J(new { data = (object)null, message = "Registro de cuestionario no encontrado." }, 404);
            var res = new JsonObject { ["id"] = NuevoId(0xe), ["paciente_cuestionario_id"] = S(pc, "id"),
                ["resultado"] = double.TryParse(q.B("resultado"), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0,
                ["fecha_completado"] = q.B("fecha_completado") };
            ((JsonArray)pc["resultado"]).Add(res);
            return J(new { data = res.DeepClone() });
        });

        // Answers to the patient's cross record; calcular=1 computes the risks again from every answer kept.
        r.Get(H, Cal + "/{pid}/cruces/{cruce}", q =>
        {
            var a = PorId(st, q.R("pid"));
            if (a == null) return NoEncontrado();
            if (a.CruceId != q.R("cruce")) return J(new { data = (object)null, message = "Cruce no encontrado." }, 404);
            var p = st.PorCurp(a.Curp);
            foreach (var (k, v) in q.C.Request.Query)
                if (k != "calcular") a.Respuestas[k] = v.ToString();
            if (q.Q("diabetes") != null && q.Q("calcular") == "0")
            {
                a.Pd = Si(q.Q("diabetes")); a.Ph = Si(q.Q("hipertension"));
                a.SelMama = Si(q.Q("cancermama")); a.SelProstata = Si(q.Q("cancerprostata"));
            }
            if (q.Q("calcular") == "1") Calcular(st, p, a, q.Q("edad"));
            return J(Cruce(st, a));
        });
        r.Get(H, Cal + "/{pid}/ppd", q =>
        {
            var a = PorId(st, q.R("pid"));
            if (a == null) return NoEncontrado();
            return J(new { data = a.Calculos.Count == 0 ? null : Ppd(a) });
        });

        r.Get(H, Men + "/v1/mensajes/{codigo}", q =>
        {
            var m = st.D.MensajesChkt.FirstOrDefault(x => x.Codigo == q.R("codigo"));
            return J(new { data = m == null ? Array.Empty<object>() : new[] { new { id = m.Codigo, titulo = $"{m.Codigo} {m.Titulo}", descripcion = m.Descripcion } } });
        });
        r.Get(H, Men + "/v2/mensajes", q => MensajeV2(q));
    }

    static bool Si(string v) => v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
    static IResult NoEncontrado() => J(new { data = (object)null, message = "Paciente no encontrado." }, 404);
    static PacienteChktAdulto PorId(Store st, string id) => st.chktAdultos.Values.FirstOrDefault(x => x.Id == id);

    static JsonObject Completado(PacienteChktAdulto a, string cid, string fecha) => new()
    {
        ["id"] = NuevoId(0xb), ["paciente_id"] = a.Id, ["cuestionario_id"] = cid, ["ultimo_completado"] = fecha, ["resultado"] = new JsonArray()
    };

    static IResult Recordatorio(Store st, Req q, string rid)
    {
        var a = PorId(st, q.R("id"));
        if (a == null) return NoEncontrado();
        if (rid != null && S(a.Recordatorio, "id") != rid) return J(new { data = (object)null, message = "Recordatorio no encontrado." }, 404);
        if (!DateTime.TryParse(q.B("fecha"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var fecha))
            return J(new { data = (object)null, message = "La fecha del recordatorio no es válida." }, 400);
        a.Recordatorio = new JsonObject
        {
            ["id"] = rid ?? NuevoId(0xd), ["paciente_id"] = a.Id, ["fecha"] = fecha.ToString("yyyy-MM-ddTHH:mm:ss"),
            ["consultorio"] = q.B("consultorio"), ["detalles"] = q.B("detalles") ?? "", ["alertas"] = Si(q.B("alertas"))
        };
        // A reminder for the step the patient is at moves it on, as the app does on its side.
        a.Estatus = a.Estatus switch
        {
            "statusInicial" => "primeraVisita",
            "programarCitaLaboratorio" => "citaLaboratorio",
            "programarCitaMedico" => "citaMedico",
            _ => a.Estatus
        };
        return J(new { data = a.Recordatorio.DeepClone() });
    }

    static object Paciente(Store st, PacienteChktAdulto a)
    {
        var p = st.PorCurp(a.Curp);
        var c = st.ClinicaDe(p);
        bool vigente = p.ConDerechoSm == "SI";
        return new
        {
            id = a.Id, curp = p.Curp, nombre = p.Nombre, apaterno = p.PrimerApellido, amaterno = p.SegundoApellido,
            fecha_nacimiento = p.FechaNacimiento, entidad_nacimiento = p.Curp.Substring(11, 2), sexo = p.Sexo == "M" ? "Mujer" : "Hombre",
            telefono_casa = a.TelefonoCasa ?? "", telefono_cel = a.TelefonoCel ?? p.Telefono?.Replace("+52", "") ?? "", direccion = a.Direccion ?? "", email = a.Email,
            vigencia = vigente, nss = p.Nss ?? "",
            consultorio = c == null ? null : $"Consultorio {st.ConsultorioDe(p)} {Store.TurnoNombre(st.TurnoDe(p))}, {c.Nombre}",
            usuario_movil = true, estatus_notificacion = a.Estatus, estatus_derechohabiente = vigente ? "vigente" : "no vigente",
            fecha_registro = a.FechaRegistro, pd = a.Pd, ph = a.Ph, sel_cancer_prostata = a.SelProstata, sel_cancer_mama = a.SelMama, sel_cancer_cr = a.SelCr,
            recordatorio = a.Recordatorio?.DeepClone(), base_cruce = Cruce(st, a)
        };
    }

    static object Cruce(Store st, PacienteChktAdulto a)
    {
        var turno = st.TurnoDe(st.PorCurp(a.Curp));
        string D(string k) => a.Diagnosticos.Contains(k) ? "1" : "0";
        return new
        {
            id = a.CruceId, paciente_id = a.Id, fecha_calculo = a.FechaCalculo,
            riesgo_diabetes = a.Calculos.GetValueOrDefault("diabetes").Riesgo, riesgo_ht = a.Calculos.GetValueOrDefault("ht").Riesgo,
            corte_diabetes = a.Calculos.GetValueOrDefault("diabetes").Corte, corte_ht = a.Calculos.GetValueOrDefault("ht").Corte,
            t = D("t"), riesgo_presionalta = D("riesgo_presionalta"),
            turno_mat = turno?.StartsWith("V") == true ? "0" : "1", turno_ves = turno?.StartsWith("V") == true ? "1" : "0",
            ind_cancer_prostata = D("ind_cancer_prostata"), ind_cancer_mama = D("ind_cancer_mama"), ind_cancer_cr = D("ind_cancer_cr")
        };
    }

    static object Ppd(PacienteChktAdulto a)
    {
        (string Riesgo, string Corte, string Fecha) C(string k) => a.Calculos.TryGetValue(k, out var v) ? v : (null, "N", null);
        return new
        {
            id = a.CruceId, paciente_id = a.Id, fecha_calculo = a.FechaCalculo,
            riesgo_diabetes = C("diabetes").Riesgo, corte_diabetes = C("diabetes").Corte, fecha_diabetes = C("diabetes").Fecha,
            riesgo_ht = C("ht").Riesgo, corte_ht = C("ht").Corte, fecha_ht = C("ht").Fecha,
            riesgo_cancer_mama = C("cancer_mama").Riesgo, corte_cancer_mama = C("cancer_mama").Corte, fecha_cancer_mama = C("cancer_mama").Fecha,
            riesgo_cancer_prostata = C("cancer_prostata").Riesgo, corte_cancer_prostata = C("cancer_prostata").Corte, fecha_cancer_prostata = C("cancer_prostata").Fecha,
            riesgo_cancer_cr = C("cancer_cr").Riesgo, corte_cancer_cr = C("cancer_cr").Corte, fecha_cancer_cr = C("cancer_cr").Fecha
        };
    }

    /// <summary>The risks the answers allow (a condition whose questionnaire was never answered is left out):
    /// diabetes by a FINDRISC-like score (cut 12), hypertension by a point score (cut 4), breast by a lump or
    /// family history, prostate by the IPSS sum of the seven answers (cut 8) or family history, colorectal by
    /// bleeding, family history, a previous diagnosis or two lifestyle points.</summary>
    static void Calcular(Store st, Persona p, PacienteChktAdulto a, string edadTexto)
    {
        var r = a.Respuestas;
        int N(string k) => int.TryParse(r.GetValueOrDefault(k), out var n) ? n : 0;
        double F(string k) => double.TryParse(r.GetValueOrDefault(k)?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
        bool Tiene(params string[] k) => k.Any(r.ContainsKey);
        int edad = int.TryParse(edadTexto, out var e) ? e : Store.Edad(p.Nacimiento);
        bool mujer = p.Sexo == "M";
        double est = F("estatura") > 3 ? F("estatura") / 100 : F("estatura");
        double imc = est > 0 ? F("peso") / (est * est) : 0, cintura = F("cintura");
        void Pon(string k, int riesgo, bool alto) => a.Calculos[k] = (riesgo.ToString(), alto ? "1" : "0", Hoy);

        if (Tiene("familiaresD"))
        {
            int pts = (edad >= 65 ? 4 : edad >= 55 ? 3 : edad >= 45 ? 2 : 0) + (imc >= 30 ? 3 : imc >= 25 ? 1 : 0)
                + (cintura > (mujer ? 88 : 102) ? 4 : cintura >= (mujer ? 80 : 94) ? 3 : 0)
                + 5 * N("familiaresD") + 2 * N("medicamentosD") + 5 * N("pruebaD");
            Pon("diabetes", pts, pts >= 12);
        }
        if (Tiene("familiaresH"))
        {
            var padres = r.GetValueOrDefault("padresH");
            int pts = (edad >= 55 ? 2 : edad >= 45 ? 1 : 0) + (imc >= 30 ? 2 : imc >= 25 ? 1 : 0) + 2 * N("familiaresH")
                + (padres == "Ambos" ? 2 : padres is "Padre" or "Madre" ? 1 : 0) + N("fumaH") + (Si(r.GetValueOrDefault("diabetes")) ? 1 : 0);
            Pon("ht", pts, pts >= 4);
        }
        if (mujer && Tiene("bolitaCMA", "familiaresCMA"))
            Pon("cancer_mama", N("bolitaCMA") + N("familiaresCMA"), N("bolitaCMA") == 1 || N("familiaresCMA") == 1);
        if (!mujer && Tiene("familiaresCPR", "vaciarCPR"))
        {
            int ipss = new[] { "vaciarCPR", "horasCPR", "noconstanteCPR", "demorarCPR", "urinarioCPR", "esfuerzoCPR", "levantadoCPR" }.Sum(N);
            Pon("cancer_prostata", ipss, ipss >= 8 || N("familiaresCPR") == 1);
        }
        if (Tiene("cancercr_sangrado", "cancercr_familiares"))
        {
            int estilo = (N("cancercr_carnes") >= 3 ? 1 : 0) + (N("cancercr_alcohol") >= 3 ? 1 : 0) + (r.ContainsKey("cancercr_verduras") && N("cancercr_verduras") <= 1 ? 1 : 0);
            Pon("cancer_cr", estilo, N("cancercr_sangrado") == 1 || N("cancercr_familiares") == 1 || N("cancercr_diagnosticado") == 1 || estilo >= 2);
        }
        a.FechaCalculo = Hoy;
    }

    /// <summary>The message for a kind (tipo) and the values the app sends per condition: a diagnosis
    /// flag ("1" diagnosed), a risk (riesgo_*: "1" high, "0" low, "S" questionnaire pending, "N" not
    /// applicable) or, for tipo=cuestionario, "1" when that questionnaire is pending. The title starts
    /// with the message code.</summary>
    static IResult MensajeV2(Req q)
    {
        var tipo = q.Q("tipo");
        bool vigente = q.Q("vigencia") == "1";
        var texto = new List<string>();
        string codigo, titulo;
        switch (tipo)
        {
            case "diagnostico":
                var diag = Condiciones.Where(c => q.Q(c.Clave) == "1").Select(c => c.Nombre).ToList();
                texto.Add(diag.Count == 0 ? "No tienes diagnósticos registrados." : $"En tu expediente tienes diagnóstico de {Lista(diag)}. Continúa con tu control y tratamiento.");
                (codigo, titulo) = ("MI016", "Tus diagnósticos");
                break;
            case "cuestionario":
                var pend = Condiciones.Where(c => q.Q(c.Clave) == "1").Select(c => c.Nombre).ToList();
                texto.Add(pend.Count == 0 ? "Ya contestaste todos tus cuestionarios." : $"Te falta contestar {(pend.Count == 1 ? "el cuestionario" : "los cuestionarios")} de {Lista(pend)}.");
                (codigo, titulo) = ("MI281", "Tus cuestionarios");
                break;
            case "riesgo":
            case "sel_riesgo":
                var altos = new List<string>();
                foreach (var (clave, nombre) in Condiciones)
                {
                    if (q.Q(clave) == "1") texto.Add($"Vives con {nombre}: acude a tu control.");
                    switch (q.Q("riesgo_" + clave))
                    {
                        case "1": altos.Add(nombre); texto.Add($"Tienes riesgo alto de {nombre}."); break;
                        case "0": texto.Add($"Tu riesgo de {nombre} es bajo."); break;
                        case "S": texto.Add($"Contesta el cuestionario de {nombre} para conocer tu riesgo."); break;
                    }
                }
                (codigo, titulo) = tipo == "riesgo" ? (altos.Count > 0 ? "MI195" : "MI205", "Tus riesgos") : (altos.Count > 0 ? "MI200" : "MI210", "Tus riesgos");
                break;
            default:
                return J(new { data = Array.Empty<object>(), message = $"Tipo de mensaje no reconocido: {tipo}." }, 400);
        }
        texto.Add(vigente ? "Acude a tu Unidad de Medicina Familiar para tu chequeo PrevenDRARONO." : "Acude a tu centro de salud más cercano para tu chequeo.");
        return J(new { data = new[] { new { id = codigo, titulo = $"{codigo} {titulo}", descripcion = string.Join(" ", texto) } } });
    }

    static string Lista(List<string> x) => x.Count == 1 ? x[0] : string.Join(", ", x.Take(x.Count - 1)) + " y " + x[^1];
}
