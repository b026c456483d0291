// Stand-in for the institute's REST services (not the real service): the data file's shapes and the
// in-memory store that keeps what the app writes. Route handlers run under lock(store); the public
// read-only views below take the same lock, so tests can read them while the server runs.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace PelbeRen.Servicios;

public class Persona
{
    public string Curp, Nombre, PrimerApellido, SegundoApellido, Sexo, FechaNacimiento, Correo, Nss;
    public string Clinica, Consultorio, Turno, ConDerechoSm, Telefono, RegistroPatronal;
    public int Tipo = 1, Arco, Semanas;
    public SuscripcionRpci Rpci = new();
    public List<Vph> Vph = new();
    public List<Persona> Familia = new();
    /// <summary>CURP of the holder for a family member; null for a holder.</summary>
    [JsonIgnore] public string Titular;
    [JsonIgnore] public string IdPersona, IdAsignacionNss;
    [JsonIgnore] public DateTime Nacimiento => DateTime.ParseExact(FechaNacimiento, "yyyy-MM-dd", CultureInfo.InvariantCulture);
    [JsonIgnore] public string NombreCompleto => $"{Nombre} {PrimerApellido} {SegundoApellido}";
}
public class SuscripcionRpci { public bool Suscrito; public List<Patron> Patrones = new(); }
public class Patron { public string RazonSocial, RegistroPatronal, EntidadFederativa, Dias, SalarioBase; }
public class Vph { public string Folio, Fecha, Estudio, Resultado; }
public class Clinica
{
    public string Id, Clave, Nombre, Domicilio, Cp, Estado, Municipio, Latitud, Longitud, Telefono;
    public List<Unidad> Consultorios = new(), Modulos = new();
}
/// <summary>A family-doctor consultorio (Nombre = its number) or a service module (Servicio = 80, 87, 207...).</summary>
public class Unidad { public string Id, Nombre, Turno, Servicio; }
public class Municipio { public string Estado, Cve, Nombre; }
public class Colonia { public string Cp, Cve, Nombre, Estado, Municipio; }
public class Instalacion { public string Id, Nombre, Direccion, Cp, Latitud, Longitud, Telefono; public int Categoria; }
public class CentroAyuda { public int Id; public string Institucion, Servicio, Direccion, Cp, Telefonos, Dias, Horario, Latitud, Longitud, Estado, Municipio; }
public class Revista { public int Id, Anio; public string Edicion, Mes, Descripcion, Link, Img; }
public class Carrusel { public int Id, Imagen; public int? Funcionalidad; public string Url, NombreFuncionalidad, Desde, Hasta, Img; }
public class GrupoPreguntas { public int Tipo; public string Nombre; public List<string> Preguntas = new(); }
public class PantallaChkt { public string Vista, Encabezado, Titulo, Si, Sexo, Requiere; public List<PreguntaChkt> Preguntas = new(); public MensajeChkt Mensaje; }
public class PreguntaChkt { public string Contenido, Campo; public List<List<string>> Opciones = new(); }
public class MensajeChkt { public string Titulo, Dh, Nodh; }

public class Datos
{
    public List<Persona> Personas = new();
    public List<Clinica> Clinicas = new();
    public List<string> Estados = new(), Instituciones = new(), Escolaridades = new(), Parentescos = new();
    public List<Municipio> Municipios = new();
    public List<Colonia> Colonias = new();
    public List<Instalacion> Instalaciones = new();
    public List<CentroAyuda> CentrosAyuda = new();
    public List<Revista> Revistas = new();
    public List<Carrusel> Carrusel = new();
    public List<GrupoPreguntas> Deteccion = new(), Grado = new();
    public List<PantallaChkt> Chkt = new();
    public List<PacienteChktDato> PacientesChkt = new();
    public List<CuestionarioChkt> CuestionariosChkt = new();
    public List<MensajeChktDato> MensajesChkt = new();
}

// What the app writes, kept in memory.
public class Cita { public string IdCita, Nss, Curp, Clave, IConsRel, IConsTurn, SPac, Consultorio, Modulo, Motivo; public DateTime Fecha; }
public class Tramite { public string Folio, Tipo, Curp, Detalle; public DateTime Fecha = DateTime.Now; }
public class Correo { public string Tipo, Para, Detalle; public DateTime Fecha = DateTime.Now; }
public class Sms { public string Identificador, Codigo; public DateTime Expira; }
public class RegistroVF
{
    public int Id, Estatus;
    public string Curp, NombreEntidad, NombreLocalidad, Mensaje;
    public DateTime FechaHora = DateTime.Now;
    public int? Puntos, Indice, Entidad, Localidad;
    /// <summary>idCuestionario → idRespuesta of the detection (1..9) and degree (10..28) questionnaires.</summary>
    public Dictionary<int, int> Deteccion = new(), Grado = new();
}
public class EstadoChkt
{
    public string Curp, Email, Vista, Telefono, FecEnvioCorreo, Embarazo;
    public bool CorreoEnviado;
    public Dictionary<string, string> Respuestas = new();
    public List<string> Temas = new();
    public List<JsonObject> Cuestionarios = new();
}

public class Store
{
    public readonly Datos D;
    internal readonly List<Persona> personas = new();
    internal readonly Dictionary<string, string> listaBlanca = new();   // CURP → e-mail
    internal readonly List<Cita> citas = new(), canceladas = new();
    internal readonly List<Tramite> tramites = new();
    internal readonly List<Correo> correos = new();
    internal readonly List<Sms> sms = new();
    internal readonly HashSet<string> tokensSemanas = new();
    internal readonly List<RegistroVF> registrosVF = new();
    internal readonly Dictionary<string, JsonObject> personasVF = new();
    internal readonly List<string> eventosVF = new();
    internal readonly List<JsonObject> encuestas = new();
    internal readonly Dictionary<string, EstadoChkt> chkt = new();
    internal readonly List<JsonObject> chktPosts = new();
    internal readonly Dictionary<string, PacienteChktAdulto> chktAdultos = new();   // CURP → CHKT (20+) patient
    int secuencia = 1000;

    Store(Datos d)
    {
        D = d;
        foreach (var h in d.Personas)
        {
            personas.Add(h);
            foreach (var f in h.Familia) { f.Titular = h.Curp; personas.Add(f); }
        }
        for (int i = 0; i < personas.Count; i++)
        {
            personas[i].IdPersona = (1001 + i).ToString();
            personas[i].IdAsignacionNss = (5001 + i).ToString();
            if (personas[i].Correo != null) listaBlanca[personas[i].Curp] = personas[i].Correo;
        }
    }

    /// <summary>Reads the given data file, else datos.json beside the assembly, else the embedded copy.</summary>
    public static Store Load(string dataFile = null)
    {
        var file = dataFile ?? Path.Combine(AppContext.BaseDirectory, "datos.json");
        string json;
        if (File.Exists(file)) json = File.ReadAllText(file);
        else
        {
            using var s = Assembly.GetExecutingAssembly().GetManifestResourceStream("PelbeRen.Servicios.datos.json");
            json = new StreamReader(s).ReadToEnd();
        }
        var opt = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, IncludeFields = true, AllowTrailingCommas = true, ReadCommentHandling = JsonCommentHandling.Skip };
        return new Store(JsonSerializer.Deserialize<Datos>(json, opt));
    }

    // ---- read-only views for tests (snapshots taken under the store's lock) ----
    IReadOnlyList<T> Snap<T>(IEnumerable<T> e) { lock (this) return e.ToList(); }
    public IReadOnlyList<Persona> Personas => Snap(personas);
    public IReadOnlyDictionary<string, string> ListaBlanca { get { lock (this) return new Dictionary<string, string>(listaBlanca); } }
    public IReadOnlyList<Cita> Citas => Snap(citas);
    public IReadOnlyList<Cita> CitasCanceladas => Snap(canceladas);
    public IReadOnlyList<Tramite> Tramites => Snap(tramites);
    public IReadOnlyList<Correo> Correos => Snap(correos);
    public IReadOnlyList<Sms> SmsPendientes => Snap(sms);
    public IReadOnlyList<RegistroVF> RegistrosVF => Snap(registrosVF);
    public IReadOnlyList<JsonObject> PersonasVF => Snap(personasVF.Values);
    public IReadOnlyList<string> EventosVF => Snap(eventosVF);
    public IReadOnlyList<JsonObject> EncuestasDiscapacidad => Snap(encuestas);
    public IReadOnlyList<EstadoChkt> PacientesChkt => Snap(chkt.Values);
    public IReadOnlyList<JsonObject> ChktEnviados => Snap(chktPosts);
    /// <summary>The CHKT (20+) patient of a CURP, as the stand-in keeps it (null if not registered).</summary>
    public PacienteChktAdulto PacienteChkt(string curp) { lock (this) return chktAdultos.GetValueOrDefault(curp ?? ""); }
    /// <summary>The SMS code last sent to a phone identifier such as "+525512345678" (what the person would read).</summary>
    public string CodigoSms(string identificador) { lock (this) return sms.LastOrDefault(s => s.Identificador == identificador)?.Codigo; }

    // ---- look-ups ----
    public Persona PorCurp(string curp)
    {
        curp = curp?.Trim().ToUpperInvariant();
        lock (this) return personas.FirstOrDefault(p => p.Curp == curp);
    }
    /// <summary>The holder with that NSS; the app often sends only its first 10 digits.</summary>
    public Persona PorNss(string nss)
    {
        nss = nss?.Trim();
        if (string.IsNullOrEmpty(nss) || nss.Length < 10) return null;
        lock (this) return personas.FirstOrDefault(p => p.Titular == null && p.Nss != null && (p.Nss == nss || nss.Length == 10 && p.Nss.StartsWith(nss)));
    }
    public Persona PorCorreo(string correo) =>
        string.IsNullOrWhiteSpace(correo) ? null : personas.FirstOrDefault(p => string.Equals(p.Correo, correo.Trim(), StringComparison.OrdinalIgnoreCase));
    public Persona PorIdAsignacion(string id) => personas.FirstOrDefault(p => p.IdAsignacionNss == id);
    public Persona TitularDe(Persona p) => p.Titular == null ? p : PorCurp(p.Titular);
    public List<Persona> Grupo(Persona titular) => personas.Where(p => p == titular || p.Titular == titular.Curp).ToList();

    // A family member uses the holder's clinic, consultorio and shift unless it has its own.
    public Clinica ClinicaDe(Persona p) => Clinica(p.Clinica ?? TitularDe(p)?.Clinica);
    public string ConsultorioDe(Persona p) => p.Clinica != null ? p.Consultorio : TitularDe(p)?.Consultorio;
    public string TurnoDe(Persona p) => p.Clinica != null ? p.Turno : TitularDe(p)?.Turno;
    public Clinica Clinica(string id) => id == null ? null : D.Clinicas.FirstOrDefault(c => c.Id == id);
    public Clinica PorClave(string clave) => D.Clinicas.FirstOrDefault(c => c.Clave == clave?.Trim());
    public static Unidad Unidad(Clinica c, string id) => c?.Consultorios.Concat(c.Modulos).FirstOrDefault(u => u.Id == id);
    public (Clinica, Unidad) Consultorio(string id)
    {
        foreach (var c in D.Clinicas) { var u = Unidad(c, id); if (u != null) return (c, u); }
        return (null, null);
    }
    /// <summary>Clinics serving a postal code: those in it, else those in the municipality of its neighbourhoods;
    /// a value that is no known postal code is a name search (the name search sends it the same way).</summary>
    public List<Clinica> ClinicasPorCp(string cp)
    {
        var list = D.Clinicas.Where(c => c.Cp == cp).ToList();
        if (list.Count > 0) return list;
        var mun = D.Colonias.Where(c => c.Cp == cp).Select(c => c.Estado + c.Municipio).ToHashSet();
        if (mun.Count == 0) return D.Clinicas.Where(c => cp != null && c.Nombre.Contains(cp, StringComparison.OrdinalIgnoreCase)).ToList();
        return D.Clinicas.Where(c => mun.Contains(c.Estado + c.Municipio)).ToList();
    }
    public string EstadoNombre(string cve) => int.TryParse(cve, out var i) && i >= 1 && i <= D.Estados.Count ? D.Estados[i - 1] : null;
    public string MunicipioNombre(string estado, string cve) => D.Municipios.FirstOrDefault(m => m.Estado == estado && m.Cve == cve)?.Nombre;

    /// <summary>AgregadoMedico: type digit (1 holder, 2 spouse, 3 child), M/F, birth year, regime.</summary>
    public static string Agregado(Persona p) => $"{p.Tipo}{(p.Sexo == "H" ? "M" : "F")}{p.Nacimiento.Year}OR";
    public static string TurnoNombre(string t) => t?.StartsWith("V") == true ? "VESPERTINO" : "MATUTINO";
    public static string TurnoId(string t) => t?.StartsWith("V") == true ? "2" : "1";

    /// <summary>Free slots of a consultorio or module: 10 weekdays from the given date (never before
    /// tomorrow), every 30 minutes of its shift (M 08:00-13:30, V 14:00-19:30), minus booked ones.</summary>
    public IEnumerable<DateTime> Horarios(Clinica c, Unidad u, DateTime desde)
    {
        var d = desde.Date < DateTime.Today.AddDays(1) ? DateTime.Today.AddDays(1) : desde.Date;
        for (int dias = 0; dias < 10; d = d.AddDays(1))
        {
            if (d.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday) continue;
            dias++;
            var inicio = d.AddHours(u.Turno?.StartsWith("V") == true ? 14 : 8);
            for (int i = 0; i < 12; i++)
            {
                var t = inicio.AddMinutes(30 * i);
                if (!citas.Any(x => x.Clave == c.Clave && x.IConsRel == u.Id && x.Fecha == t)) yield return t;
            }
        }
    }

    public string Folio(string prefijo) => $"{prefijo}{DateTime.Now:yyMMdd}{++secuencia:D5}";

    /// <summary>A new 11-digit NSS: state, year, birth year, sequence and a Luhn check digit.</summary>
    public string NuevoNss(Persona p, Clinica c)
    {
        string nss;
        do
        {
            var b = (c?.Estado ?? "01") + DateTime.Today.ToString("yy") + p.Nacimiento.ToString("yy") + (++secuencia % 10000).ToString("D4");
            nss = b + Luhn(b);
        } while (personas.Any(x => x.Nss == nss));
        return nss;
    }
    static int Luhn(string digits)
    {
        int s = 0;
        for (int i = 0; i < digits.Length; i++) { int n = digits[i] - '0'; if (i % 2 == 1) { n *= 2; if (n > 9) n -= 9; } s += n; }
        return (10 - s % 10) % 10;
    }

    /// <summary>Birth date in a CURP (characters 5-10 yyMMdd; character 17 a digit before 2000, a letter after).</summary>
    public static DateTime? FechaCurp(string curp)
    {
        if (curp == null || curp.Length < 17) return null;
        if (!DateTime.TryParseExact(curp.Substring(4, 6), "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var f)) return null;
        int siglo = char.IsDigit(curp[16]) ? 1900 : 2000;
        return new DateTime(siglo + f.Year % 100, f.Month, f.Day);
    }
    public static int Edad(DateTime nacimiento)
    {
        var hoy = DateTime.Today;
        int e = hoy.Year - nacimiento.Year;
        return nacimiento.AddYears(e) > hoy ? e - 1 : e;
    }
    public static readonly string[] Meses = { "ENERO", "FEBRERO", "MARZO", "ABRIL", "MAYO", "JUNIO", "JULIO", "AGOSTO", "SEPTIEMBRE", "OCTUBRE", "NOVIEMBRE", "DICIEMBRE" };
}
