/*
 * Response carrying a sequence of TEntidad in Lista, with three integer paging fields beside the
 * BaseResponse message fields.
 */
using System.Collections.Generic;

namespace PelbeRen.Model.Discapacitados
{
    public class ListadoModeloResponse<TEntidad> : BaseResponse
    {

        public IEnumerable<TEntidad> Lista { get; set; }
        public int IndicePagina { get; set; }
        public int RegistrosPagina { get; set; }
        public int RegistrosConsulta { get; set; }
    }
}
