using System.Collections.Generic;

namespace PelbeRen.ViewModels.Discapacitados
{
    /// <summary>
    /// State for the disability census questionnaire: session user, person surveyed, catalog lists
    /// with their selected indexes, and the answers.
    /// </summary>
    public class CensoDiscapacidadViewModel : Classes.ObservableObject
    {
        private bool existeSesionUsuario;
        private bool noExisteSesionUsuario;
        private bool esEncuestaDeOtraPersona;
        private int institucionSeleccionada;
        private int escolaridadSeleccionada;
        private int parentescoSeleccionado;

        // Identificador de la discapacidad en caso de edición.
        public int Id { get; set; }
        #region Usuario en Sesión
        public bool ExisteSesionUsuario 
        {
            get { return existeSesionUsuario; }
            set {
                existeSesionUsuario = value;
                OnPropertyChanged(nameof(ExisteSesionUsuario));
            }
        }
        public bool NoExisteSesionUsuario
        {
            get { return noExisteSesionUsuario; }
            set { noExisteSesionUsuario = value; OnPropertyChanged(nameof(NoExisteSesionUsuario)); }
        }
        public bool EsEncuestaDeOtraPersona 
        {
            get { return esEncuestaDeOtraPersona; }
            set {
                esEncuestaDeOtraPersona = value;
                OnPropertyChanged(nameof(EsEncuestaDeOtraPersona));
            }
        }
        public string CurpUsuarioSesion { get; set; }
        public string EmailUsuarioSesion { get; set; }
        public string NombreUsuarioSesion { get; set; }
        #endregion
        // Número de seguridad social del discapacitado.
        public string NSS { get; set; }
        // CURP del discapacitado.
        public string CurpDiscapacitado { get; set; }
        // Correo electrónico del discapacitado.
        public string EmailDiscapacitado { get; set; }
        // Nombre completo del discapacitado.
        public string NombreDiscapacitado { get; set; }
        // Código postal de la residencia del discapacitado.
        public string CodigoPostal { get; set; }
        // Lista de los discapacitados relacionados (grupo familiar).
        public Model.Discapacitados.GrupoFamiliar GrupoFamiliar { get; set; }
        // Información del discapacitado de catálogos del renapo.
        public Model.Discapacitados.Renapo Renapo { get; set; }
        // Lista de instituciones que se mostrarán en la encuesta.
        public List<string> Instituciones { get; set; }
        // Institución seleccionada del combobox de instituciones.
        public string InstitutoID { get; set; }
        // Indice seleccionado del combobox de instituciones.
        public int InstitucionSeleccionada
        {
            get { return institucionSeleccionada; }
            set { institucionSeleccionada = value; OnPropertyChanged(nameof(InstitucionSeleccionada)); }
        }
        // Lista de niveles educativos del discapacitado.
        public List<string> Escolaridad { get; set; }
        // Indice seleccionado del combobox de escolaridad del discapacitado.
        public int EscolaridadSeleccionada
        {
            get { return escolaridadSeleccionada; }
            set { escolaridadSeleccionada = value; OnPropertyChanged(nameof(EscolaridadSeleccionada)); }
        }
        // Lista de los parentesco del usuario con el discapacitado.
        public List<string> Parentesco { get; set; }
        // Indice seleccionado del combobox de parentesco.
        public int ParentescoSeleccionado
        {
            get { return parentescoSeleccionado; }
            set { parentescoSeleccionado = value; OnPropertyChanged(nameof(ParentescoSeleccionado)); }
        }
        // Datos del cuestionario
        public List<PreguntaViewModel> Preguntas { get; set; }
        // Respuesta de la pregunta laboral.
        public bool RespuestaLaboraActualmente { get; set; }
        // Respuesta de la pregunta acerca de que si habla alguna lengua indígena.
        public bool RespuestaHablaOtraLengua { get; set; }
        // Respuesta de la pregunta si usa algún aparato ortopédico.
        public bool RespuestaUsaAlgunAparato { get; set; }
        public bool RespuestaDependiente { get; set; }
        public bool EsEncuestaPendiente { get; set; }
        public string FechaNacimiento { get; set; }
        public short Edad { get; set; }
        public short ClaveEdad { get; set; }
        public short ClaveSexo { get; set; }
    }

    public class PreguntaViewModel : Classes.ObservableObject
    {
        /// <summary>
        /// Answer index 4 means no difficulty, and 0 means nothing has been selected yet.
        /// </summary>
        private readonly int Respuesta_Sin_Dificultad = 4;
        private readonly int Respuesta_Sin_Seleccion = 0;
        /// <summary>
        /// Only question numbers from 1 to 8 have an image.
        /// </summary>
        private readonly int Numero_Total_Preguntas = 8;

        public int NumeroPregunta
        {
            get { return numeroPregunta; }
            set {
                numeroPregunta = value;
                // Values outside 1..8 keep the previous image; for example 3 gives
                // "imagencues3.png".
                if(value > 0 && value <= Numero_Total_Preguntas)
                {
                    ImagenCuestionario = $"imagencues{value}.png";
                }
                OnPropertyChanged(nameof(NumeroPregunta));

            }
        }
        public string ImagenCuestionario {
            get { return imagenCuestionario; }
            set
            {
                imagenCuestionario = value;
                OnPropertyChanged(nameof(ImagenCuestionario));
            }
        }
        /// <summary>
        /// Determina si la pregunta fue respondida correctmemte.
        /// </summary>
        public bool EsRespondida { get { return esRespondida;} 
            set { 
                esRespondida= value; 
                OnPropertyChanged(nameof(EsRespondida)); } 
        }
        /// <summary>
        /// Texto que se desplegará al usuario.
        /// </summary>
        public string Titulo { get; set; }
        /// <summary>
        /// Opciones que se mostrarán en el combobox para indicar la dificultad.
        /// </summary>
        public List<string> OpcionesDificultad { get; set; }
        /// <summary>
        /// Opciones que se mostrarán en el combobx para indicar el origen de la dificultad.
        /// </summary>
        public List<string> OpcionesOrigenDificultad { get; set; }
        /// <summary>
        /// Respuesta seleccionada del combobox la dificultad.
        /// </summary>
        public int RespuestaDificultad { 
            get { return respuestaDificultad; } 
            set { 
                respuestaDificultad = value;
                OnPropertyChanged(nameof(RespuestaDificultad));
                // No difficulty (4) completes the question on its own; no selection (0) leaves it
                // unanswered. Both reset and hide the origin picker.
                if ((value == Respuesta_Sin_Dificultad)
                    || value == Respuesta_Sin_Seleccion)
                {
                    if (value == Respuesta_Sin_Dificultad)
                    {
                        EsRespondida = true;
                    } else
                    {
                        EsRespondida = false;
                    }
                    // Setting the origin to 0 does not change EsRespondida, because only values
                    // above 0 mark the question answered.
                    RespuestaOrigenDificultad = 0;
                    MostrarOrigenDificultad = false;
                } else
                {
                    // Any real difficulty other than 4 needs an origin too, so the question counts
                    // as answered only while an origin above 0 is selected.
                    EsRespondida = respuestaOrigenDificultad > 0;
                    MostrarOrigenDificultad = true;

                }
            } 
        }
        /// <summary>
        /// Determina si se muestra o no el combobox de origen de dificultad.
        /// </summary>
        public bool MostrarOrigenDificultad { get { return mostrarOrigenDificultad; } 
            set { 
                mostrarOrigenDificultad= value; 
                OnPropertyChanged(nameof(MostrarOrigenDificultad)); 
            } 
        }
        /// <summary>
        /// Respuesta seleccionada del combobox origen de la dificultad.
        /// </summary>
        public int RespuestaOrigenDificultad 
        { 
            get { return respuestaOrigenDificultad; } 
            set { 
                // Any origin above 0 completes the question; this runs before the value is stored
                // and notified.
                if(value > 0)
                {
                    EsRespondida = true;
                }
                respuestaOrigenDificultad = value;
                OnPropertyChanged(nameof(RespuestaOrigenDificultad));
            } 
        }
        /// <summary>
        /// Determina si la respuesta a la dificultad para realizar la actividad es No puede hacer.
        /// </summary>
        public bool RespuestaNoPuedeHacerlo { get; set; }
        /// <summary>
        /// Determina si la respuesta a la dificultad para realizar la actividad es Mucha dificultad.
        /// </summary>
        public bool RespuestaMuchaDificultad { get; set; }
        /// <summary>
        /// Determina si la respuesta a la dificultad para realizar la actividad es Poca dificultad.
        /// </summary>
        public bool RespuestaPocaDificultad { get; set; }
        /// <summary>
        /// Respuesta a la dificultad para realizar la actividad es sin dificultad.
        /// </summary>
        public bool RespuestaSinDificultad { get; set; }
        /// <summary>
        /// Determina si la respuesta acerca del origen de la dificultad es por enfermedad.
        /// </summary>
        public bool RespuestaOrigenPorEnfermedad { get; set; }
        /// <summary>
        /// Determina si la respuesta acerca del origen de la dificultad es por edad avanzada.
        /// </summary>
        public bool RespuestaOrigenPorEdadAvanzada { get; set; }
        /// <summary>
        /// Determina si la respuesta acerca del origen de la dificultad es por nacimiento.
        /// </summary>
        public bool RespuestaOrigenPorNacimiento { get; set; }
        /// <summary>
        /// Determina si la respuesta acerca del origen de la dificultad es un accidente.
        /// </summary>
        public bool RespuestaOrigenAccidente { get; set; }
        /// <summary>
        /// Determina si la respuesta acerca del origen de la dificultad es violencia.
        /// </summary>
        public bool RespuestaOrigenViolencia { get; set; }
        /// <summary>
        /// Determina si la respuesta acerca del origen de la dificultad es por otro tipo de causas.
        /// </summary>
        public bool RespuestaOrigenOtraCausa { get; set; }

        private bool mostrarOrigenDificultad;
        private int respuestaOrigenDificultad;
        private int respuestaDificultad;
        private bool esRespondida;
        private int numeroPregunta;
        private string imagenCuestionario;
    }
}
