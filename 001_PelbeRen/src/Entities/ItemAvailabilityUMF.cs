/*
 * Plain data classes for JSON payloads about availability, consultorios and buildings with their
 * turnos; every value is a string except status, key and the collections. There are two parallel
 * building shapes. Building holds direccion, nombre and tipo with a list of Turno. Building2 uses
 * address, name and type with Turno2, which repeats Turno's fields.
 */
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    public class ItemsAvailability
    {
        public string iConsRel { get; set; }
        public string turno{ get; set; }
        public string consultorio { get; set; }
        public string iConsTurn { get; set; }
        public string sCdmodulo { get; set; }
        public string sFecha { get; set; }
    }
    public class ItemmodulosFecha
    {
        public string iConsRel { get; set; }
        public string consultorio { get; set; }
    }
    public class RespuestaUMFCvePresupuestal
    {
        public string codigoError { get; set; }
        public string descError { get; set; }
        public string descPresupuestal { get; set; }
        /// <summary>
        /// The only bool in this file; it is false until set.
        /// </summary>
        public bool status { get; set; }
    }
    public class UMFSettlement
    {
        /// <summary>
        /// UMFSettlement and UMFSettlementResponse have this same single member.
        /// </summary>
        public List<Building> listaBuildings { get; set; }
    }
    public class UMFSettlementResponse
    {
        public List<Building> listaBuildings { get; set; }
    }
    public class Building
    {
        public string id { get; set; }
        public string[] key { get; set; }
        public string direccion { get; set; }
        /// <summary>
        /// Coordinates are kept as strings, so any numeric use has to parse them.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string nombre { get; set; }
        public string tipo { get; set; }
        public List<Turno> turnos { get; set; }
        public string telefono { get; set; }
    }

    public class Turno
    {
        public string consultorio { get; set; }
        public string descripcion { get; set; }
        public string idConsultorio { get; set; }
        public string idTurno { get; set; }
        public string idUmfConsultorioTurnoMedico { get; set; }
    }
    /// <summary>
    /// Keeps the inherited listaBuildings list and adds respuesta, whose listaBuildings is a single
    /// Building2 rather than a list.
    /// </summary>
    public class UMFSettlement2 : UMFSettlement
    {
        public UMFSettlementResponse2 respuesta { get; set; }
    }
    public class UMFSettlementResponse2
    {
        /// <summary>
        /// A single object, so it binds to a JSON object, not an array.
        /// </summary>
        public Building2 listaBuildings { get; set; }
    }
    public class Building2
    {
        public string address { get; set; }
        public string id { get; set; }
        public string[] key { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public List<Turno2> turnos { get; set; }
    }

    public class Turno2
    {
        public string consultorio { get; set; }
        public string descripcion { get; set; }
        public string idConsultorio { get; set; }
        public string idTurno { get; set; }
        public string idUmfConsultorioTurnoMedico { get; set; }
    }
}
