/*
 * Shows one question row whose grid holds toggleable CustomLabel children, each carrying a
 * ToggleBehavior as its first behavior. A label click clears every such toggle, and
 * ObtenerSeleccion reads the toggles back as an answer code.
 */
using PelbeRen.Components;
using PelbeRen.Constants;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenglonTipo4 : ContentView
    {
        /// <summary>
        /// Exposes the XAML grid so callers can work with the row's labels.
        /// </summary>
        public Grid GridContainer
        {
            get
            {
                return this.contenedor;
            }
        }

        public string TituloPregunta { get; set; }
        public int IdCuestionario { get; set; }

        public RenglonTipo4()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the visible title label and the questionnaire id, but leaves TituloPregunta
        /// unchanged.
        /// </summary>
        public void PonerTitulo(string titulo, int idCuestionario)
        {
            this.labelTituloPregunta.Text = titulo;
            this.IdCuestionario = idCuestionario;
        }

        /// <summary>
        /// Sets IsToggled to false on every CustomLabel in the grid, the sender included.
        /// </summary>
        void CustomLabel_Clicked(System.Object sender, System.EventArgs e)
        {
            foreach (View c in this.contenedor.Children)
            {
                if (c is CustomLabel)
                {
                    ToggleBehavior b = c.Behaviors[0] as ToggleBehavior;
                    b.IsToggled = false;
                }
            }
        }

        /// <summary>
        /// Scans children in grid order and returns on the first toggled label with a known
        /// ClassId.
        /// </summary>
        public int ObtenerSeleccion()
        {
            foreach (View c in this.contenedor.Children)
            {
                if (c is CustomLabel)
                {
                    CustomLabel customLabel = (CustomLabel)c;
                    ToggleBehavior toggle = customLabel.Behaviors[0] as ToggleBehavior;

                    // ClassId is lowercased, so "R2_C1_SI" still matches the third check and
                    // yields RESPUESTA_VARIAS_VECES.
                    if (customLabel.ClassId.ToLower() == "r1_c1_si" && toggle.IsToggled == true) return CTE.RESPUESTA_NUNCA;
                    if (customLabel.ClassId.ToLower() == "r1_c1_no" && toggle.IsToggled == true) return CTE.RESPUESTA_ALGUNAS_VECES;
                    if (customLabel.ClassId.ToLower() == "r2_c1_si" && toggle.IsToggled == true) return CTE.RESPUESTA_VARIAS_VECES;
                    if (customLabel.ClassId.ToLower() == "r2_c1_no" && toggle.IsToggled == true) return CTE.RESPUESTA_MUCHAS_VECES;
                }
            }

            // Reached when no known label is toggled.
            return CTE.SIN_RESPUESTA;
        }
    }
}
