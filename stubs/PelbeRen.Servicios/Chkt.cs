// Stand-in for the institute's REST services (not the real service): chktback.drarono.gob.mx — CHKT
// login for people aged 10-19 and the questionnaire automaton (posicionEnAutomata.viewActual) that
// each navegacion POST advances with the answers it carries.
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
        r.Post(H, "/api-login/mschkt-login/v1/login", q =>
        {
            var p = st.PorCurp(q.Q("curp"));
            if (p == null) return Error($"No se encontraron datos para la CURP {q.Q("curp")}.");
            var edad = Store.Edad(Store.FechaCurp(p.Curp) ?? p.Nacimiento);
            if (edad < 10 || edad > 19) return Error("CHKT en línea para adolescentes atiende a personas de 10 a 19 años.");
            if (!EsCorreo(q.Q("email"))) return Error("El correo electrónico no es válido.");
            if (!st.chkt.TryGetValue(p.Curp, out var e))
                st.chkt[p.Curp] = e = new EstadoChkt { Curp = p.Curp, Vista = Secuencia(st, p, null)[0].Vista };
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
            e.Vista = i < 0 ? e.Vista : seq[Math.Min(i + 1, seq.Count - 1)].Vista;
            return Paciente(st, p, e);
        });
    }

    static IResult Error(string msg) => J(new { code = "500", businessMessage = msg, reasonPhrase = "Internal Server Error" }, 500);

    /// <summary>The screens for this person: the NSS notice only with an NSS, the optional ones only
    /// when chosen in the mental-health screen, the pregnancy one only for women.</summary>
    static List<PantallaChkt> Secuencia(Store st, Persona p, EstadoChkt e) =>
        st.D.Chkt.Where(s => (s.Vista != "nss_encontrado" || !string.IsNullOrEmpty(p.Nss))
                             && (s.Si == null || e != null && e.Temas.Contains(s.Si))
                             && (s.Sexo == null || s.Sexo == p.Sexo)).ToList();

    static void Aplicar(Store st, EstadoChkt e, Persona p, string vista, Dictionary<string, string> r, string enviarCorreo)
    {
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
            case "Mensaje Resultados":
                if (enviarCorreo == "1")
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
        var s = st.D.Chkt.First(x => x.Vista == e.Vista);
        var imc = e.Cuestionarios.FirstOrDefault(x => S(x, "nomCuestionario") == "Cuestionario IMC");
        var resumen = imc == null ? "" : $" IMC: {S(imc, "refCalculoDeRiesgoNumerico")} ({S(imc, "refCalculoDeRiesgo")}).";
        if (e.Temas.Count > 0) resumen += " Temas evaluados: " + string.Join(", ", e.Temas) + ".";
        return J(new
        {
            code = "200", businessMessage = "", reasonPhrase = "OK", enviarCorreo = "0",
            paciente = new
            {
                numNss = p.Nss, nomNombre = p.Nombre, refApellidoPaterno = p.PrimerApellido, refApellidoMaterno = p.SegundoApellido,
                fecNacimiento = p.Nacimiento.ToString("dd/MM/yyyy"), cveCurp = p.Curp, refEmail = e.Email, refSexo = p.Sexo,
                refTelefonoCelular = e.Telefono, fecEnvioCorreo = e.FecEnvioCorreo, sdCuestionario = e.Cuestionarios
            },
            pantalla = new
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
