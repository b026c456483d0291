using System;
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    /// <summary>
    /// Family-violence questionnaire state for one CURP. The first nine members are the service's
    /// record; the rest are kept only on the device.
    /// </summary>
    public class InfoViolencia
    {
        public int? idRegistroCuestionario { get; set; }
        public int? idEstatus { get; set; }
        public DateTime? fechaHora { get; set; }
        public string curp { get; set; }
        public int? puntosDeteccionViolencia { get; set; }
        public int? idEntidad { get; set; }
        public string nombreEntidad { get; set; }
        public int? idLocalidad { get; set; }
        public string nombreLocalidad { get; set; }
        public PersonaVF personaVF { get; set; }
        public Ubicacion ubicacion { get; set; }
        public bool cuestionarioDeteccionCompleto { get; set; }
        public CuestionarioViolenciaPsicologica cuestionarioViolenciaPsicologica { get; set; }
        public CuestionarioViolenciaFisica cuestionarioViolenciaFisica { get; set; }
        public CuestionarioViolenciaSexual cuestionarioViolenciaSexual { get; set; }
        public CuestionarioGradoViolencia cuestionarioGradoViolencia { get; set; }
    }

    /// <summary>
    /// The state and municipality chosen for the questionnaire, with ids kept as text.
    /// </summary>
    public class Ubicacion
    {
        public string idEntidad { get; set; }
        public string nombreEntidad { get; set; }
        public string idMunicipio { get; set; }
        public string nombreMunicipio { get; set; }
    }

    /// <summary>
    /// The person's family-violence profile. The service sets message when it has no record.
    /// </summary>
    public class PersonaVF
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
        public string message { get; set; }
    }

    public class CuestionarioViolenciaPsicologica
    {
        public List<RespuestasDTO> listRespuestaInDTO { get; set; }
    }

    public class CuestionarioViolenciaFisica
    {
        public List<RespuestasDTO> listRespuestaInDTO { get; set; }
    }

    public class CuestionarioViolenciaSexual
    {
        public List<RespuestasDTO> listRespuestaInDTO { get; set; }
    }

    /// <summary>
    /// Answers of the violence-degree questionnaire, also the body that posts them.
    /// </summary>
    public class CuestionarioGradoViolencia
    {
        public string curp { get; set; }
        public int? idRegistroCuestionario { get; set; }
        public List<RespuestasDTO> listRespuestaInDTO { get; set; }
    }

    public class RespuestasDTO
    {
        public int idCuestionario { get; set; }
        public int? idRespuesta { get; set; }
        public int? idRespuestaAbierta { get; set; }
        public string descRespuestaAbierta { get; set; }
    }

    /// <summary>
    /// Body of the detection-questionnaire post (EnviarEncuestaVF): the nine answers with the
    /// record and the location they belong to.
    /// </summary>
    public class RespuestasCuestionario
    {
        public string curp { get; set; }
        public int? idRegistroCuestionario { get; set; }
        public int? idEntidad { get; set; }
        public int? idLocalidad { get; set; }
        public List<RespuestasDTO> listRespuestaInDTO { get; set; }
    }
}
