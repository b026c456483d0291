/*
 * Data classes for VPH results. ResultadosVPH groups an NSS, a list of VPHResultados, and two
 * summaries, ValidacionVPH and VPHDetalleResultado, which declare the same four members.
 */
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    public class ResultadosVPH
    {
        public string? NSS { get; set; }
        public List<VPHResultados> resultadosVPH { get; set; }
        public ValidacionVPH validacionVPH { get; set; }
        public VPHDetalleResultado detalleResultadoVPH { get; set; }
    }

    public class VPHResultados
    {
        public string desTipoEstudio { get; set; }
        public string fecTomaMuestra { get; set; }
        public string? resultado { get; set; }
        public string? numFolio { get; set; }
    }

    public class ValidacionVPH
    {
        public string? numFolio { get; set; }
        /// <summary>
        /// resultado is an int here but a nullable string in VPHResultados.
        /// </summary>
        public int resultado { get; set; }
        public string? resultadoStr { get; set; }
        public string? resultadoPDF { get; set; }
    }

    public class VPHDetalleResultado
    {
        public string? numFolio { get; set; }
        public int resultado { get; set; }
        public string? resultadoStr { get; set; }
        public string? resultadoPDF { get; set; }
    }
}
