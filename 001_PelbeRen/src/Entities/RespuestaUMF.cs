/*
 * Data shapes for the clinic and building lookups: the clinics for a postal code, the clinic now
 * assigned to an NSS, and buildings found by location or postal code. Each reply pairs a status
 * flag with a respuesta that carries codigo, descripcion and estatus plus its inmuebles.
 */
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    /// <summary>
    /// Clinics found for a postal code.
    /// </summary>
    public class RespuestaUMF
    {
        public UMF respuesta { get; set; }
        public bool status { get; set; }
    }

    public class UMF
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
        public List<ItemsUMF> inmuebles { get; set; }
    }

    public class ItemsUMF
    {
        public string id { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// Coordinates are strings, so they must be parsed before any numeric use, and an empty or
        /// malformed value fails at that point.
        /// </summary>
        public string latitud { get; set; }
        public string longitud { get; set; }
    }

    /// <summary>
    /// The clinic currently assigned to an NSS.
    /// </summary>
    public class RespuestaUMFActual
    {
        public UMFActual respuesta { get; set; }
        public bool status { get; set; }
    }

    public class UMFActual
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
        /// <summary>
        /// Unlike the other replies, inmuebles here is a single object rather than a list: one
        /// current clinic per NSS.
        /// </summary>
        public ItemsUMFActual inmuebles { get; set; }
    }

    public class ItemsUMFActual
    {
        public string clave { get; set; }
        public string nombre { get; set; }
        public string domicilio { get; set; }
        public string latitud { get; set; }
        public string longitud { get; set; }
    }

    /// <summary>
    /// Reply of the building lookups by location or postal code.
    /// </summary>
    public class RespuestaInmueble
    {
        public DetalleInmueble respuesta { get; set; }
        public bool status { get; set; }
    }

    public class DetalleInmueble
    {
        public string estatus { get; set; }
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public List<ItemsInmueble> inmuebles { get; set; }
    }

    public class ItemsInmueble
    {
        public string nombre { get; set; }
        public string direccion { get; set; }
        /// <summary>
        /// categoria is the only numeric field among the items, and an unset categoria reads as 0,
        /// the int default.
        /// </summary>
        public int categoria { get; set; }
    }
}
