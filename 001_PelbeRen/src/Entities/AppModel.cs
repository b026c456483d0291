/*
 * Data shapes for the app's shared state and for the Chkt and related service payloads. AppModel
 * holds one instance of each screen-level object. The Chkt*Data, ChktCuestionarios and similar
 * classes wrap their payload in a field named data, either as one object or as an array.
 * ChktGlobalData gathers risk, questionnaire, diagnosis and selection flags, questionnaire records
 * and appointment fields in one object; its constructor starts both statuses at StatusInicial.
 * Paciente, PacienteCuestionario and Resultados add setId and getId accessors for their id.
 */
using PelbeRen.Classes;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;

namespace PelbeRen.Entities
{
    /// <summary>
    /// App Model
    /// </summary>
    public class AppModel
    {
        /// <summary>
        /// Most members start as empty instances so screens can read them without null checks. The
        /// InstalacionesFiltersCI, COVID and MARSS lists start null.
        /// </summary>
        public InfoAltaCambioUMF InfoAltaCambioUMF { get; set; } = new InfoAltaCambioUMF();

        public RespuestaPersona RespuestaPersona { get; set; } = new RespuestaPersona();

        public Sesion InfoSesion { get; set; } = new Sesion();

        public Beneficiario beneficiario { get; set; } = new Beneficiario();

        public RespuestaValidity EsVigente { get; set; } = new RespuestaValidity();

        /// <summary>
        /// Citas is of type MisCitas, while misCitas below is of type Citas; they are separate
        /// objects whose names differ only in case.
        /// </summary>
        public MisCitas Citas { get; set; } = new MisCitas();

        public Citas misCitas { get; set; } = new Citas();

        /// <summary>
        /// citasCarnet is a second Citas instance, independent of misCitas, so changes to one do
        /// not show in the other.
        /// </summary>
        public Citas citasCarnet { get; set; } = new Citas();

        public bool MSJCodInf { get; set; }

        public Paciente paciente { get; set; } = new Paciente();

        /// <summary>
        /// vigencia is a RespuestaVigencia, a different type from the RespuestaValidity held in
        /// EsVigente.
        /// </summary>
        public RespuestaVigencia vigencia { get; set; } = new RespuestaVigencia();

        public ChktMensaje mensajesCHKT { get; set; } = new ChktMensaje();

        public PacienteChkt pacienteCHKT { get; set; } = new PacienteChkt();

        public RECIReporte RECIreporte { get; set; } = new RECIReporte();

        public PacienteEncuesta PacienteEncuesta { get; set; } = new PacienteEncuesta();

        /// <summary>
        /// Starts as an empty list, so it can be enumerated or added to without a null check.
        /// </summary>
        public List<InfoViolencia> InfoViolencia { get; set; } = new List<InfoViolencia>();

        public NotificacionRPCI NotificacionRPCI { get; set; } = new NotificacionRPCI();

        public ResultadosVPH resultadosVPH { get; set; } = new ResultadosVPH();

        /// <summary>
        /// Unlike the three filter lists below, this one can be added to without first being
        /// assigned.
        /// </summary>
        public List<int> InstalacionesFilters { get; set; } = new List<int>();

        public List<int> InstalacionesFiltersCI { get; set; }

        public List<int> InstalacionesFiltersCOVID { get; set; }

        public List<int> InstalacionesFiltersMARSS { get; set; }
    }

    /// <summary>
    /// Flat record of one beneficiary; every member is a string except fotoCarnet, which is a
    /// MediaFile from Plugin.Media.
    /// </summary>
    public class Beneficiario
    {
        public string CURP { get; set; }

        /// <summary>
        /// nombre and Nombre are separate properties because C# is case-sensitive, so setting one
        /// leaves the other unchanged.
        /// </summary>
        public string nombre { get; set; }

        public string cvePresupuestal { get; set; }

        public string consultorio { get; set; }

        public string turno { get; set; }

        public string idee { get; set; }

        public string fecha_hora { get; set; }

        public string consultorioCita { get; set; }

        public string turnoCita { get; set; }

        public string UMF { get; set; }

        public string Nombre { get; set; }

        public string ApellidoPat { get; set; }

        public string ApellidoMat { get; set; }

        public string Derechos { get; set; }

        public string NSS { get; set; }

        public string codigoVal { get; set; }

        public string mensajeVal { get; set; }

        public string fecha_nacimiento { get; set; }

        public string AgregadoMedico { get; set; }
        /// <summary>
        /// base64Image and fotoCarnet are independent members; nothing in this class converts one
        /// into the other.
        /// </summary>
        public string base64Image { get; set; }
        public MediaFile fotoCarnet { get; set; }
        public string direccion { get; set; }
    }

    /// <summary>
    /// Its single public field, mensaje, is false until set.
    /// </summary>
    public class BorrarArco
    {
        public bool mensaje;
    }

    /// <summary>
    /// Wrapper holding one ChktCita in data; the other Chkt*Data classes follow the same pattern
    /// for their payload types.
    /// </summary>
    public class ChktCitaData
    {
        public ChktCita data;
    }

    /// <summary>
    /// Every field is a string, fecha included, so the date is carried as text.
    /// </summary>
    public class ChktCita
    {
        public string id;
        public string paciente_id;
        public string fecha;
        public string consultorio;
        public string detalles;
    }

    public class ChktCsiData
    {
        public ChktCsi data;
    }

    /// <summary>
    /// Mixes a public field with an auto-property, so code that reflects only over properties sees
    /// id but not fecha_atencion.
    /// </summary>
    public class ChktCsi
    {
        public string fecha_atencion;
        public string id { get; set; }
    }

    /// <summary>
    /// Holds an array of Cuestionario, while ChktCuestionario below holds a single one.
    /// </summary>
    public class ChktCuestionarios
    {
        public Cuestionario[] data;
    }
    
    public class ChktCuestionario
    {
        public Cuestionario data;
    }

    /// <summary>
    /// Questionnaire whose questions sit in preguntas, each Pregunta holding its own
    /// Multirespuestas array.
    /// </summary>
    public class Cuestionario
    {
        public string titulo;
        public string descripcion;
        public Pregunta[] preguntas;
        public string id { get; set; }
    }

    public class Pregunta
    {
        public string nombre_campo;
        public string tipo;
        public string contenido;
        public Multirespuestas[] multirespuestas;
        public string id { get; set; }
    }

    public class Multirespuestas
    {
        public string respuesta;
        public string id { get; set; }
    }

    public class ChktGlobalData
    {
        public Paciente paciente;
        public ResPersona personaCHKT;
        public string msj;
        public bool RiesgoAltoDiabetes;
        public bool RiesgoAltoHipertension;
        public bool RiesgoCancerMama;
        public bool RiesgoCancerProstata;
        public bool RiesgoCancerColon;
        public bool pRiesgoAltoDiabetes;
        public bool pRiesgoAltoHipertension;
        public bool iCancerMama;
        public bool iCancerProstata;
        public bool iCancerColon;
        public bool MujerEmbarazada;
        public bool Menor20Edad;

        public bool CuestionarioDiabetesPrevio;
        public bool CuestionarioHipertensionPrevio;
        public bool CuestionarioCancerMamaPrevio;
        public bool CuestionarioCancerProstataPrevio;
        public bool CuestionarioCancerMama;
        public bool CuestionarioCancerProstata;
        public bool CuestionarioCancerColon;
        public bool CuestionarioCancerColonPrevio;
        public bool ProcedenciaHome;
        public bool CuestionariosHome;
        public bool Deteccion6Meses;
        public bool ContinuarCuestionarios;
        public bool RiesgoCruce;
        public bool BolitaMama;
        public bool Sangrado;

        public bool diag_Diabetes;
        public bool diag_Hipertension;
        public bool diag_CancerMama;
        public bool diag_CancerProstata;
        public bool diag_CancerColon;

        public bool sel_Diabetes;
        public bool sel_Hipertension;
        public bool sel_CancerMama;
        public bool sel_CancerProstata;
        public bool sel_CancerColon;

        /// <summary>
        /// The constructor gives pcd, pch, pcg, pcpcm, pcpcp, pccm, pccp and pccr fresh empty
        /// PacienteCuestionario instances.
        /// </summary>
        public PacienteCuestionario pca;
        public PacienteCuestionario pcd;
        public PacienteCuestionario pch;
        public PacienteCuestionario pcg;
        public PacienteCuestionario pcpcm;
        public PacienteCuestionario pcpcp;
        public PacienteCuestionario pccm;
        public PacienteCuestionario pccp;
        public PacienteCuestionario pccr;
        public PacienteCuestionario cccr;

        public Enumerators.PacienteStatusEnum status_paciente;
        public Enumerators.NotificacionStatusEnum status_notificacion;

        /// <summary>
        /// Starts as an empty ChktCitaData whose data field is still null, so cita_enfermeria.data
        /// needs a null check before use.
        /// </summary>
        public ChktCitaData cita_enfermeria;
        public string fecha;
        /// <summary>
        /// horario is the only int among these appointment fields; fecha and the rest stay text.
        /// </summary>
        public int horario;
        public string consultorio;
        public string detalles;
        public string ubicacion;
        public string turno;

        /// <summary>
        /// Sets paciente to an empty Paciente and msj to an empty string; personaCHKT is not
        /// assigned and stays null. Every bool field ends false, listed or not, since false is the
        /// default for bool.
        /// </summary>
        public ChktGlobalData()
        {
            paciente = new Paciente();
            msj = "";
            RiesgoCruce = false;
            RiesgoAltoDiabetes = false;
            RiesgoAltoHipertension = false;

            pRiesgoAltoDiabetes = false;
            pRiesgoAltoHipertension = false;

            iCancerMama = false;
            iCancerProstata = false;
            iCancerColon = false;
            MujerEmbarazada = false;
            Menor20Edad = false;

            CuestionarioDiabetesPrevio = false;
            CuestionarioHipertensionPrevio = false;
            CuestionarioCancerMamaPrevio = false;
            CuestionarioCancerProstataPrevio = false;
            CuestionarioCancerMama = false;
            CuestionarioCancerProstata = false;
            CuestionarioCancerColon = false;
            CuestionarioCancerColonPrevio = false;

            Deteccion6Meses = false;
            ProcedenciaHome = false;
            CuestionariosHome = false;

            status_paciente = Enumerators.PacienteStatusEnum.StatusInicial;
            status_notificacion = Enumerators.NotificacionStatusEnum.StatusInicial;

            BolitaMama = false;

            diag_Diabetes = false;
            diag_CancerMama = false;
            diag_Hipertension = false;
            diag_CancerProstata = false;
            diag_CancerColon = false;

            sel_Diabetes = false;
            sel_CancerMama = false;
            sel_Hipertension = false;
            sel_CancerProstata = false;
            sel_CancerColon = false;

            Sangrado = false;

            pcd = new PacienteCuestionario();

            pcd = new PacienteCuestionario();
            pch = new PacienteCuestionario();
            pcg = new PacienteCuestionario();
            pcpcm = new PacienteCuestionario();
            pcpcp = new PacienteCuestionario();
            pccm = new PacienteCuestionario();
            pccp = new PacienteCuestionario();
            pccr = new PacienteCuestionario();

            cita_enfermeria = new ChktCitaData();

            ContinuarCuestionarios = false;
        }
    }

    public class ChktLocalStorageData
    {
        public string curp;
        public string email;

        public bool alertas { get; set; }

        /// <summary>
        /// Starts curp and email as empty strings rather than null, so string methods can be called
        /// on them at once.
        /// </summary>
        public ChktLocalStorageData()
        {
            curp = "";
            email = "";
            alertas = false;
        }
    }

    /// <summary>
    /// data is an array of Mensaje and stays null until assigned; AppModel creates a ChktMensaje
    /// without filling it.
    /// </summary>
    public class ChktMensaje
    {
        public Mensaje[] data;
    }

    public class Mensaje
    {
        public string titulo;
        public string descripcion;
        public string id { get; set; }
    }

    /// <summary>
    /// Pairs a Paciente payload with an error flag.
    /// </summary>
    public class ChktPaciente
    {
        public Paciente data;
        public bool error;
    }

    /// <summary>
    /// fecha_nacimiento is a DateTime here, while most other dates in this file are strings.
    /// </summary>
    public class Paciente
    {
        public string curp;
        public string nombre;
        public string apaterno;
        public string amaterno;
        public DateTime fecha_nacimiento;
        public string entidad_nacimiento;
        public string sexo;           
        public string telefono_casa;            
        public string telefono_cel;           
        public string direccion;            
        public string email;
        public bool vigencia;
        public string nss;            
        public string consultorio;            
        public bool usuario_movil;            
        public string estatus_notificacion;            
        public string estatus_derechohabiente;            
        public string fecha_registro;
        public bool pd;
        public bool ph;
        public bool sel_cancer_prostata;
        public bool sel_cancer_mama;
        public bool sel_cancer_cr;
        public Recordatorio recordatorio;
        public BaseCruce base_cruce;
        public string id { get; set; }

        /// <summary>
        /// setId and getId read and write the same public id property, so either route gives the
        /// same value.
        /// </summary>
        public void setId(string id)
        {
            this.id = id;
        }

        public string getId()
        {
            return id;
        }
    }

    public class PacienteEncuesta
    {
        public string curp { get; set; }
        public int idRegistroCuestionario { get; set; }
    }

    /// <summary>
    /// Same field names as ChktRecordatorio, but fecha is a DateTime here and a string there, so
    /// moving data between them needs a parse or format step.
    /// </summary>
    public class Recordatorio
    {
        public string id;
        public string paciente_id;
        public DateTime fecha;
        public string consultorio;
        public string detalles;
        public bool alertas;        
    }

    /// <summary>
    /// Every value, including the riesgo_* and corte_* fields, is a string, so numeric comparisons
    /// need parsing first.
    /// </summary>
    public class BaseCruce
    {
        public string id { get; set; }
        public string paciente_id;
        public string fecha_calculo;
        public string riesgo_diabetes;
        public string riesgo_ht;
        public string corte_diabetes;
        public string corte_ht;
        public string t;
        public string riesgo_presionalta;
        public string turno_mat;
        public string turno_ves;
        public string ind_cancer_prostata;
        public string ind_cancer_mama;
        public string ind_cancer_cr;
    }

    /// <summary>
    /// Wraps one Id object, whose only member is the id string.
    /// </summary>
    public class ChktIdPaciente
    {
        public Id data;
    }

    public class Id
    {
        public string id;
    }

    /// <summary>
    /// List form of the PacienteCuestionario wrapper; ChktPacienteCuestionario below holds a single
    /// one.
    /// </summary>
    public class ChktPacienteCuestionarioL
    {
        public PacienteCuestionario[] data;
    }

    public class ChktPacienteCuestionario
    {
        public PacienteCuestionario data;
    }

    /// <summary>
    /// id is a private auto-property, so outside this class it is reachable only through setId and
    /// getId.
    /// </summary>
    public class PacienteCuestionario
    {
        public string paciente_id;
        public string cuestionario_id;
        public string ultimo_completado;
        string id { set; get; }

        public void setId(string id)
        {
            this.id = id;
        }

        public string getId()
        {
            return id;
        }

        /// <summary>
        /// Has no initializer and is null until set.
        /// </summary>
        public Resultados[] resultado {set;get;}
    }


    /// <summary>
    /// Uses the same private id pattern as PacienteCuestionario; resultado is a float.
    /// </summary>
    public class Resultados
    {
        public string paciente_cuestionario_id;
        public float resultado;
        public string fecha_completado;
        string id { set; get; }

        public void setId(string id)
        {
            this.id = id;
        }

        public string getId()
        {
            return id;
        }
    }


    /// <summary>
    /// Array form of the Id wrapper, unlike ChktIdPaciente, which holds a single Id.
    /// </summary>
    public class ChktIdPacienteCuestionario
    {
        public Id[] data;
    }

    public class ChktPPDData
    {
        public ChktPPD data;
    }

    /// <summary>
    /// As in BaseCruce, every value is text, with riesgo_, corte_ and fecha_ fields side by side.
    /// </summary>
    public class ChktPPD
    {
        public string id { get; set; }
        public string paciente_id;
        public string corte_diabetes;
        public string corte_ht;
        public string fecha_calculo;
        public string riesgo_diabetes;
        public string riesgo_ht;
        public string riesgo_cancer_prostata;
        public string riesgo_cancer_mama;
        public string fecha_ht;
        public string fecha_diabetes;
        public string fecha_cancer_prostata;
        public string fecha_cancer_mama;
        public string corte_cancer_prostata;
        public string corte_cancer_mama;
        public string fecha_cancer_cr;
        public string corte_cancer_cr;
        public string riesgo_cancer_cr;
    }

    public class ChktRecordatorioData
    {
        public ChktRecordatorio data;
    }

    public class ChktRecordatorio
    {
        public string id;
        public string paciente_id;
        public string fecha;
        public string consultorio;
        public string detalles;
        public bool alertas;
    }

    /// <summary>
    /// Has no members and no access modifier, so it is internal to the assembly.
    /// </summary>
    class ChktRespuesta
    {
    }

    /// <summary>
    /// Every field is a string, including fecNacimiento and cp, so their formats are left to the
    /// code that fills the object.
    /// </summary>
    public class DatosAsignacionNSS
    {
        public string correo;
        public string curp;
        public string cveUMF;
        public string cveColonia;
        public string cveEstado;
        public string fecNacimiento;
        public string cveMunicipio;
        public string nombre;
        public string numeroExterior;
        public string primerApellido;
        public string segundoApellido;
        public string sexo;
        public string calle;
        public string numeroInt;
        public string cp;
    }

    public class DatosValidaTramite
    {
        public string curp { get; set; }
        public string correo { get; set; }
    }

    public class EncuestaItem
    {
        /// <summary>
        /// Sets idCuestionario, pregunta and respuestas; idPregunta is not set here and stays 0
        /// until assigned. The list is stored as given, so later changes to it show through this
        /// item.
        /// </summary>
        public EncuestaItem(Int32 IdCuestionario, string Pregunta, List<PelbeRen.Pages.ViolenciaFamiliar.Respuesta> Respuestas)
        {
            this.idCuestionario = IdCuestionario;
            this.pregunta = Pregunta;
            this.respuestas = Respuestas;
        }

        public string pregunta { get; set; }
        public int idCuestionario { get; set; }
        public int idPregunta { get; set; }
        public List<PelbeRen.Pages.ViolenciaFamiliar.Respuesta> respuestas { get; set; }
    }

    /// <summary>
    /// status defaults to false and the string members stay null until set.
    /// </summary>
    public class FotoCarnet
    {
        public string cvecurp {get; set;}
        public string imagen {get; set;}
        public string codigoError { get; set; }
        public string mensajeError { get; set; }
        public bool status { get; set; }
    }
}
