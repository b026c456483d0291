/*
 * Data shapes for three catalogue replies: the neighbourhoods of a postal code, the states, and
 * the municipalities of a state. Each reply pairs a status flag with a respuesta that holds
 * codigo, descripcion, estatus and an items list, so the three replies differ only in their item
 * types.
 */
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    /// <summary>
    /// Neighbourhoods of a postal code.
    /// </summary>
    public class RespuestaNeighborhoods
    {
        public Neighborhoods respuesta { get; set; }
        public bool status { get; set; }
    }

    public class Neighborhoods
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
        public List<ItemsNeighborhoods> items { get; set; }
    }

    public class ItemsNeighborhoods
    {
        /// <summary>
        /// Each neighbourhood also carries cveEstado and cveMunicipio, the same key names that
        /// ItemsStates and ItemsTowns use.
        /// </summary>
        public string cveColonia { get; set; }
        public string descripcion { get; set; }
        public string cveEstado { get; set; }
        public string cveMunicipio { get; set; }
    }

    /// <summary>
    /// Catalogue of states.
    /// </summary>
    public class RespuestaStates
    {
        public States respuesta { get; set; }
        public bool status { get; set; }
    }

    public class States
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
        public List<ItemsStates> items { get; set; }
    }

    public class ItemsStates
    {
        /// <summary>
        /// Keys are strings here, as in the other catalogues, so they compare as text rather than
        /// as numbers.
        /// </summary>
        public string cveEstado { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>
    /// Municipalities of a state.
    /// </summary>
    public class RespuestaTowns
    {
        public Town respuesta { get; set; }
        public bool status { get; set; }
    }

    public class Town
    {
        public string codigo { get; set; }
        public string descripcion { get; set; }
        public string estatus { get; set; }
        public List<ItemsTowns> items { get; set; }
    }

    public class ItemsTowns
    {
        public string cveMunicipio { get; set; }
        public string descripcion { get; set; }
    }
}
