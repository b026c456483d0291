/*
 * Plain data classes with no logic, describing a questionnaire, its answers and results, plus
 * location and user records. An Encuesta nests one CuestionarioViolencia per TipoViolencia, each
 * holding Pregunta items with their Respuesta options. EnviarEncuesta carries the chosen answers
 * back as ListRespuestaInDTO entries. No list property is initialized here, so every list stays
 * null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    public class TipoCuestionario
    {
        public int idTipoCuestionario { get; set; }
        public string tipoCuestionario { get; set; }
    }

    public class TipoViolencia
    {
        public int idTipoViolencia { get; set; }
        public string tipoViolencia { get; set; }
    }

    public class Respuesta
    {
        public int idRespuesta { get; set; }
        public string descripcion { get; set; }
    }

    /// <summary>
    /// The same idCuestionario name and int type appear on ListRespuestaInDTO, where each submitted
    /// answer names its question.
    /// </summary>
    public class Pregunta
    {
        public int idCuestionario { get; set; }
        public string pregunta { get; set; }
        public string preguntaAbierta { get; set; }
        public List<Respuesta> respuestas { get; set; }
    }

    public class CuestionarioViolencia
    {
        public TipoViolencia tipoViolencia { get; set; }
        public List<Pregunta> preguntas { get; set; }
    }

    public class Encuesta
    {
        public TipoCuestionario tipoCuestionario { get; set; }
        public List<CuestionarioViolencia> cuestionarioViolencia { get; set; }
    }

    /// <summary>
    /// The point fields and indiceSeveridad are int?, so a result can exist without scores, and
    /// null stays distinct from a real zero.
    /// </summary>
    public class Resultado
    {
        public int idResultadoCuestionario { get; set; }
        public int idRegistroCuestionario { get; set; }
        public TipoViolencia tipoViolencia { get; set; }
        public DateTime fechaHora { get; set; }
        public int? totalPuntos { get; set; }
        public int? totalPuntosDisponibles { get; set; }
        public int? indiceSeveridad { get; set; }
        public string mensaje { get; set; }
    }

    /// <summary>
    /// Every scalar here is nullable, unlike the non-nullable fields on Resultado. Per-type results
    /// sit in the resultados list, which is null rather than empty when not set.
    /// </summary>
    public class ResultadoViolencia
    {
        public int? idRegistroCuestionario { get; set; }
        public int? idEstatus { get; set; }
        public DateTime? fechaHora { get; set; }
        public string curp { get; set; }
        public int? puntosDeteccionViolencia { get; set; }
        public int? indiceSeveridadViolenciaPareja { get; set; }
        public string mensaje { get; set; }
        public List<Resultado> resultados { get; set; }
    }

    /// <summary>
    /// descRespuestaAbierta is typed object, so it accepts a string, null or any other value, and
    /// readers must check its runtime type before using it.
    /// </summary>
    public class ListRespuestaInDTO
    {
        public int idCuestionario { get; set; }
        public int idRespuesta { get; set; }
        public object descRespuestaAbierta { get; set; }
    }
    
    /// <summary>
    /// The location ids are plain int, so an unset entity or locality is sent as 0, not null.
    /// </summary>
    public class EnviarEncuesta
    {
        public string curp { get; set; }
        public int idRegistroCuestionario { get; set; }
        public int idEntidad { get; set; }
        public int idLocalidad { get; set; }
        public List<ListRespuestaInDTO> listRespuestaInDTO { get; set; }
    }

    public class ComboItemModel
    {
        public int Id { get; set; }
        public string Descripcion { get; set; }
    }

    public class EntidadFederativaModel
    {
        public int idEntidad { get; set; }
        public string nombreEntidad { get; set; }
    }
    
    public class ModeloLocalidad
    {
        public int idLocalidad { get; set; }
        public string cveLocalidad { get; set; }
        public string nombreLocalidad { get; set; }
    }

    /// <summary>
    /// Despite its name, this holds the same idMunicipio and nombreMunicipio pair as
    /// MunicipiosCentrosVictimasModel and has no locality fields.
    /// </summary>
    public class LocalidadModel
    {
        public int idMunicipio { get; set; }
        public string nombreMunicipio { get; set; }
    }

    public class MunicipiosCentrosVictimasModel
    {
        public int idMunicipio { get; set; }
        public string nombreMunicipio { get; set; }
    }

    /// <summary>
    /// Pairs an answer id with idValorCombo, whereas RespuestaTipo4Model below keeps only the
    /// answer id.
    /// </summary>
    public class RespuestaTipo2Model
    {
        public int idRespuesta { get; set; }
        public int idValorCombo { get; set; }
    }

    public class RespuestaTipo4Model
    {
        public int idRespuesta { get; set; }
    }

    /// <summary>
    /// edad and derechoHabiente are non-nullable int, so a missing value reads as 0 and cannot be
    /// told apart from a real 0.
    /// </summary>
    public class UsuarioViolenciaFamiliar
    {
        public string curp { get; set; }
        public string correo { get; set; }
        public string nombre { get; set; }
        public string telefonoCasa { get; set; }
        public string telefonoCelular { get; set; }
        public string observaciones { get; set; }
        public string sexo { get; set; }
        public int edad { get; set; }
        public int derechoHabiente { get; set; }
    }

    /// <summary>
    /// Apart from the first four fields, every property is typed object, so callers must cast or
    /// inspect each value before use.
    /// </summary>
    public class IniciarEncuesta
    {
        public int idRegistroCuestionario { get; set; }
        public int idEstatus { get; set; }
        public DateTime fechaHora { get; set; }
        public string curp { get; set; }
        public object puntosDeteccionViolencia { get; set; }
        public object indiceSeveridadViolenciaPareja { get; set; }
        public object mensaje { get; set; }
        public object idEntidad { get; set; }
        public object nombreEntidad { get; set; }
        public object idLocalidad { get; set; }
        public object nombreLocalidad { get; set; }

    }

    /// <summary>
    /// puntosDeteccionViolencia is a plain int here, while ResultadoViolencia declares it int? and
    /// IniciarEncuesta declares it object.
    /// </summary>
    public class FinalizarEncuesta
    {
        public int idRegistroCuestionario { get; set; }
        public int idEstatus { get; set; }
        public DateTime fechaHora { get; set; }
        public string curp { get; set; }
        public int puntosDeteccionViolencia { get; set; }
        public object indiceSeveridadViolenciaPareja { get; set; }
        public string mensaje { get; set; }
        public object resultados { get; set; }
    }

    /// <summary>
    /// Holds the same four location fields that IniciarEncuesta exposes as object, but typed as int
    /// and string.
    /// </summary>
    public class DatosLocalizacion
    {
        public int idEntidad { get; set; }
        public string nombreLocalidad { get; set; }
        public string nombreEntidad { get; set; }
        public int idLocalidad { get; set; }
    }
}
