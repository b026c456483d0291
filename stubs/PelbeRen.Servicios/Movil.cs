// Stand-in for the institute's REST services (not the real service): movil.drarono.gob.mx — the
// OSB_CMD_Rest3 services with Base64 pseudo-object parameters (validity and family group, free slots,
// booking, listing and cancelling appointments, appointment e-mail), the preventive/dental agenda,
// and the old clinic and catalogue look-ups.
using System.Globalization;
using static PelbeRen.Servicios.Http;

namespace PelbeRen.Servicios;

static class Movil
{
    const string H = "movil.drarono.gob.mx";
    const string Osb = "/OSB_CMD_Rest3/service/";

    public static void Map(Rutas r)
    {
        var st = r.St;
        // Validity and family group (the disability module asks api.example for the same route).
        r.Get(H + " api.example", Osb + "esvigente/{**datos}", q => EsVigente(st, Pseudo(q.Tail("/esvigente/"))));
        r.Get(H, Osb + "consultadisponibilidad/{**datos}", q =>
        {
            var d = Pseudo(q.Tail("/consultadisponibilidad/"));
            var c = st.PorClave(d.G("ClavePresupuestal"));
            var t = (d.G("Turno") ?? "").ToUpperInvariant();
            var u = c?.Consultorios.FirstOrDefault(x => x.Nombre == d.G("Consultorio") && (t == "" || x.Turno == t[..1]))
                    ?? c?.Consultorios.FirstOrDefault(x => x.Nombre == d.G("Consultorio"));
            if (u == null)
            {
                var msg = c == null ? "No se encontró la Unidad de Medicina Familiar." : "No se encontró el consultorio en la Unidad de Medicina Familiar.";
                return J(new { codigoError = "1", mensajeError = msg, listaDisponibles = Array.Empty<object>(), respuesta = new { codigoError = "1", descripcion = msg } });
            }
            var desde = Fecha(d.G("Fecha")) ?? DateTime.Today.AddDays(1);
            return J(new { codigoError = "0", mensajeError = "", listaDisponibles = Slots(st, c, new[] { u }, desde),
                           respuesta = new { codigoError = "0", descripcion = "" } });
        });
        r.Get(H, Osb + "agendacita/{**datos}", q => Agendar(st, Pseudo(q.Tail("/agendacita/"))));
        r.Get(H, Osb + "enviacorreo/{**datos}", q =>
        {
            var d = Pseudo(q.Tail("/enviacorreo/"));
            if (!EsCorreo(d.G("Correo"))) return J(new { codigo = "1", mensaje = "El correo electrónico no es válido." });
            st.correos.Add(new Correo { Tipo = "Cita", Para = d.G("Correo"),
                                        Detalle = $"{d.G("NombreCompleto")} | {d.G("Msg1")} | {d.G("Msg2")} | {d.G("Msg3")} | {d.G("Msg4")}" });
            return J(new { codigo = "0", mensaje = "Correo enviado." });
        });
        r.Get(H, Osb + "consultacitas/{**datos}", q =>
        {
            var d = Pseudo(q.Tail("/consultacitas/"));
            var t = st.PorNss(d.G("Nss"));
            if (t == null) return J(new { codigoError = "3", mensajeError = "El NSS proporcionado no se encuentra registrado.", listaDisponibles = Array.Empty<object>() });
            // Tipo 1: the holder's appointments; 2: the whole family group's.
            var lista = st.citas.Where(x => x.Nss == t.Nss[..10] && (d.G("Tipo") != "1" || x.Curp == t.Curp)).OrderBy(x => x.Fecha)
                .Select(x =>
                {
                    var p = st.PorCurp(x.Curp);
                    return new { agregadoMed = Store.Agregado(p), presupuestal = x.Clave, consultorio = x.Consultorio, idCIta = x.IdCita, curp = x.Curp,
                                 fechaCita = x.Fecha.ToString("dd/MM/yyyy HH:mm"), sPac = x.SPac, materno = p.SegundoApellido, nombre = p.Nombre,
                                 paterno = p.PrimerApellido, modulo = x.Modulo, unidad = st.PorClave(x.Clave)?.Nombre };
                }).ToList();
            // The app reads a success as "there is a list" (it reopens the list page from its cache and
            // fetches again while that cache is empty), so no appointments is an answer with an error code.
            if (lista.Count == 0) return J(new { codigoError = "1", mensajeError = "No tienes citas agendadas.", listaDisponibles = Array.Empty<object>() });
            return J(new { codigoError = "0", mensajeError = "", fechaupdt = DateTime.Now.ToString("dd/MM/yyyy HH:mm"), listaDisponibles = lista });
        });
        r.Get(H, Osb + "cancelacita/{**datos}", q =>
        {
            var d = Pseudo(q.Tail("/cancelacita/"));
            var cita = st.citas.FirstOrDefault(x => x.IdCita == d.G("IdCita") && (d.G("ClavePresupuestal") == null || x.Clave == d.G("ClavePresupuestal")));
            if (cita == null) return J(new { codigoError = "1", mensajeError = "No se encontró la cita indicada." });
            st.citas.Remove(cita);
            cita.Motivo = d.G("Motivo");
            st.canceladas.Add(cita);
            return J(new { codigoError = "0", mensajeError = "La cita fue cancelada." });
        });
        // Unit name by budget key (plain parameter, not Base64).
        r.Get(H, Osb + "presupuestalUnidad/{cve}", q =>
        {
            var c = st.PorClave(q.R("cve"));
            return c == null ? J(new { codigoError = "1", descError = "Clave presupuestal no encontrada.", descPresupuestal = (string)null })
                             : J(new { codigoError = "0", descError = "", descPresupuestal = c.Nombre });
        });

        // Preventive-medicine / dental agenda: success is a body WITHOUT "respuesta"; 204 when nothing is free.
        r.Get(H, "/api-agenda/v1/citas", q =>
        {
            var c = st.PorClave(q.Q("cvePresupuestal"));
            var servicios = (q.Q("cveServicio") ?? "").Split(',', StringSplitOptions.TrimEntries);
            var modulos = c?.Modulos.Where(m => servicios.Contains(m.Servicio)).ToArray() ?? Array.Empty<Unidad>();
            var slots = modulos.Length == 0 ? new List<object>() : Slots(st, c, modulos, Fecha(q.Q("fecha")) ?? DateTime.Today.AddDays(1));
            return slots.Count == 0 ? NoContent() : J(new { codigoError = "0", mensajeError = "", listaDisponibles = slots });
        });
    }

    /// <summary>Validity of an NSS with the family group (RespuestaValidity / GrupoFamiliar).</summary>
    static IResult EsVigente(Store st, Dictionary<string, string> d)
    {
        var t = st.PorNss(d.G("Nss"));
        if (t == null) return J(new { codigoError = "3", mensajeError = "El NSS proporcionado no se encuentra registrado.", beneficiarios = Array.Empty<object>() });
        var r = Registro(st, t, t);
        bool sinClinica = st.ClinicaDe(t) == null;
        r["codigoError"] = sinClinica ? "2" : "0";
        r["mensajeError"] = sinClinica ? "No tienes clínica asignada." : "";
        r["type"] = "esvigente";
        r["beneficiarios"] = st.Grupo(t).Where(p => p != t).Select(p => Registro(st, p, t)).ToList();
        return J(r);
    }

    static Dictionary<string, object> Registro(Store st, Persona p, Persona t)
    {
        var c = st.ClinicaDe(p);
        bool si = p.ConDerechoSm == "SI";
        return new Dictionary<string, object>
        {
            ["codigoVal"] = "0", ["mensajeVal"] = "", ["AgregadoAfiliacion"] = Store.Agregado(p), ["AgregadoMedico"] = Store.Agregado(p),
            ["ClavePresupuestal"] = c?.Clave, ["Colonia"] = st.D.Colonias.FirstOrDefault(x => x.Cp == c?.Cp)?.Nombre,
            ["ConDerechoInc"] = t.ConDerechoSm == "SI" ? "SI" : "NO", ["ConDerechoSm"] = si ? "SI" : "NO", ["Consultorio"] = c == null ? null : st.ConsultorioDe(p),
            ["Cpid"] = c?.Cp, ["Curp"] = p.Curp, ["DhDeleg"] = st.EstadoNombre(c?.Estado), ["DhIpServer"] = null, ["DhUMF"] = c?.Id,
            ["Direccion"] = c?.Domicilio, ["FechaNacimiento"] = p.Nacimiento.ToString("dd/MM/yyyy"), ["Idee"] = t.Nss + Store.Agregado(p),
            ["Materno"] = p.SegundoApellido, ["Nombre"] = p.Nombre, ["Nss"] = t.Nss, ["Paterno"] = p.PrimerApellido,
            ["RegistroPatronal"] = t.RegistroPatronal, ["Sexo"] = p.Sexo, ["Telefono"] = p.Telefono, ["TipoPension"] = "",
            ["Turno"] = c == null ? null : st.TurnoDe(p), ["VigenteHasta"] = (si ? DateTime.Today.AddMonths(2) : DateTime.Today.AddMonths(-1)).ToString("dd/MM/yyyy"),
            ["IdPersona"] = p.IdPersona, ["unidad"] = c?.Nombre
        };
    }

    static List<object> Slots(Store st, Clinica c, IEnumerable<Unidad> unidades, DateTime desde) =>
        unidades.SelectMany(u => st.Horarios(c, u, desde).Select(f => (u, f))).OrderBy(x => x.f)
            .Select(x => (object)new { iConsRel = x.u.Id, turno = x.u.Turno, consultorio = x.u.Nombre, iConsTurn = Store.TurnoId(x.u.Turno),
                                       sCdmodulo = x.u.Servicio ?? "MF", sFecha = x.f.ToString("dd/MM/yyyy HH:mm") }).ToList();

    static IResult Agendar(Store st, Dictionary<string, string> d)
    {
        IResult Error(string codigo, string msg) => J(new { codigoError = codigo, mensajeError = msg, consultorio = (string)null, respuesta = new { codigoError = codigo, descripcion = msg } });
        var c = st.PorClave(d.G("ClavePresupuestal"));
        var u = Store.Unidad(c, d.G("iConsRel"));
        var fecha = Fecha(d.G("dfFecha"));
        if (c == null || u == null || fecha == null) return Error("1", "Los datos de la cita no son válidos.");
        var t = st.PorNss(d.G("Nss"));
        var p = st.PorCurp(d.G("Curp")) ?? t;
        if (t == null || p == null || st.TitularDe(p) != t) return Error("3", "La CURP no corresponde al NSS proporcionado.");
        if (p.ConDerechoSm != "SI") return Error("2", "El paciente no tiene derecho a servicio médico.");
        if (!st.Horarios(c, u, fecha.Value.Date).Contains(fecha.Value)) return Error("4", "El horario seleccionado ya no está disponible.");
        var cita = new Cita
        {
            IdCita = st.Folio("").TrimStart('0'), Nss = t.Nss[..10], Curp = p.Curp, Clave = c.Clave, IConsRel = u.Id, IConsTurn = d.G("iConsTurn"),
            SPac = d.G("sPac"), Consultorio = u.Nombre, Fecha = fecha.Value,
            Modulo = u.Servicio switch { null => "Medicina Familiar", "207" => "Estomatología", _ => "Medicina Preventiva" }
        };
        st.citas.Add(cita);
        return J(new { codigoError = "0", mensajeError = "", consultorio = u.Nombre, idCita = cita.IdCita, respuesta = new { codigoError = "0", descripcion = "Cita agendada." } });
    }

    static DateTime? Fecha(string s)
    {
        var formatos = new[] { "dd/MM/yyyy HH:mm", "dd/MM/yyyy H:mm", "dd/MM/yyyy", "d/M/yyyy", "yyyy-MM-dd" };
        return DateTime.TryParseExact(s?.Trim(), formatos, CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) ? f : null;
    }
}
