/*
 * A yes/no form row that, on "yes", also asks who did it from a combo of ten fixed options. Each
 * method finds the two answers by scanning the children of the contenedor grid for CustomLabel
 * views whose ClassId is "c1_si" or "c1_no". Each such label must have a ToggleBehavior as its
 * first behavior. Taps and EncenderC1 set the toggles and show or hide GridX, the detail area.
 * ObtenerSeleccion and ObtenerIdComboRespuesta read that state back as CTE codes or as the Id of
 * the chosen item.
 */
using PelbeRen.Components;
using PelbeRen.Constants;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    public partial class RenglonTipo2 : ContentView
    {
        /// <summary>
        /// Fixed list of options, filled once in the constructor and wrapped in the ComboViewModel
        /// that comboc1 binds to.
        /// </summary>
        private List<ComboItemModel> comboItems = new List<ComboItemModel>();

        /// <summary>
        /// Elemento de formulario con respuesta Si/No y selección de quién lo hizo
        /// </summary>
        public RenglonTipo2()
        {
            // Inicializar componentes de vista
            this.InitializeComponent();

            // These Ids are what ObtenerIdComboRespuesta returns, so renumbering one changes the
            // value callers receive.
            comboItems.Add(new ComboItemModel { Id = 1, Descripcion = "Pareja actual" });
            comboItems.Add(new ComboItemModel { Id = 2, Descripcion = "Pareja anterior" });
            comboItems.Add(new ComboItemModel { Id = 3, Descripcion = "Novio(a) actual o último" });
            comboItems.Add(new ComboItemModel { Id = 4, Descripcion = "Padre, madre o hermanos(as)" });
            comboItems.Add(new ComboItemModel { Id = 5, Descripcion = "Hijos(as)" });
            comboItems.Add(new ComboItemModel { Id = 6, Descripcion = "Otro Familiar" });
            comboItems.Add(new ComboItemModel { Id = 7, Descripcion = "En la Escuela" });
            comboItems.Add(new ComboItemModel { Id = 8, Descripcion = "En el trabajo" });
            comboItems.Add(new ComboItemModel { Id = 9, Descripcion = "En la calle" });
            comboItems.Add(new ComboItemModel { Id = 10, Descripcion = "Otro no señalado" });

            // Must run after InitializeComponent, which creates comboc1.
            this.comboc1.BindingContext = new ComboViewModel(comboItems);
        }

        /// <summary>
        /// Bloque que contiene todo el renglón
        /// </summary>
        public Grid GridContainer
        {
            get { return this.contenedor; }
        }

        /// <summary>
        /// Título de la pregunta
        /// </summary>
        public String TituloPregunta { get; set; }

        /// <summary>
        /// Establecer título de la pregunta
        /// </summary>
        /// <param name="titulo">Título</param>
        public void PonerTitulo(String titulo)
        {
            this.labelTituloPregunta.Text = titulo;
        }


        /// <summary>
        /// Obtener que valor tiene seleccionado el renglon
        /// </summary>
        public int ObtenerSeleccion()
        {
            // The first toggled label in child order decides the result. A grid with no toggled
            // label, or no CustomLabel at all, gives SIN_RESPUESTA.
            foreach (View view in this.contenedor.Children)
            {
                if (view is CustomLabel)
                {
                    CustomLabel label = (CustomLabel)view;
                    // Every CustomLabel in the grid must carry a ToggleBehavior at index 0 for
                    // this read to work.
                    ToggleBehavior toggle = (label.Behaviors[0] as ToggleBehavior);

                    // ClassId is lowercased before comparing, so "C1_SI" also matches here.
                    if (label.ClassId.ToLower() == "c1_si" && toggle.IsToggled)
                    {
                        return CTE.RESPUESTA_SI;
                    }

                    if (label.ClassId.ToLower() == "c1_no" && toggle.IsToggled)
                    {
                        return CTE.RESPUESTA_NO;
                    }
                }
            }

            return CTE.SIN_RESPUESTA;
        }

        /// <summary>
        /// Obtiene el identificador del renglon dado
        /// </summary>
        public int ObtenerIdComboRespuesta()
        {
            foreach (View view in this.contenedor.Children)
            {
                if (view is CustomLabel)
                {
                    CustomLabel label = (CustomLabel)view;
                    ToggleBehavior toggle = (label.Behaviors[0] as ToggleBehavior);

                    // On "yes" the result is the chosen item's Id, for example 5 for "Hijos(as)".
                    // With nothing selected it is SIN_COMBO_SELECCIONADO.
                    if (label.ClassId.ToLower() == "c1_si" && toggle.IsToggled)
                    {
                        if (this.comboc1 == null || this.comboc1.SelectedItem == null)
                        {
                            return CTE.SIN_COMBO_SELECCIONADO;
                        }

                        ComboItemModel model = this.comboc1.SelectedItem as ComboItemModel;

                        if (model == null)
                        {
                            // A selected item that is not a ComboItemModel keeps the scan going.
                            // The result then comes from a later toggled "no" label or falls
                            // through to RESPUESTA_ERROR.
                            continue;
                        }

                        return model.Id;
                    }

                    if (label.ClassId.ToLower() == "c1_no" && toggle.IsToggled)
                    {
                        // "No" needs no combo choice, so it counts as a complete answer.
                        return CTE.RESPUESTA_VALIDA;
                    }
                }
            }

            // Reached when neither label is toggled.
            return CTE.RESPUESTA_ERROR;
        }


        private void CustomLabel_Clicked(object sender, EventArgs e)
        {
            // The sender is used as a CustomLabel with a ClassId, with no null check.
            CustomLabel label = sender as CustomLabel;

            // Desmarcar todos los elementos
            foreach (View view in this.contenedor.Children)
            {
                // Every toggle in the row, the tapped one included, is cleared before GridX is
                // updated.
                if (view is CustomLabel)
                {
                    CustomLabel customLabel = (CustomLabel)view;
                    (customLabel.Behaviors[0] as ToggleBehavior).IsToggled = false;
                }
            }

            if (label.ClassId.ToLower() == "c1_no")
            {
                this.GridX.IsVisible = false; // No se muestra los campos

                return;
            }

            if (label.ClassId.ToLower() == "c1_si")
            {
                this.GridX.IsVisible = true; // Se muestra los campos
                // 100 is the fixed height that shows the detail fields.
                this.GridX.HeightRequest = 100; // Mostrar todos los campos
            }

        }

        /// <summary>
        /// Establecer que valor tendrá seleccionado el renglon
        /// </summary>
        /// <param name="value">Posición encendida</param>
        public void EncenderC1(string value)
        {
            foreach (View view in this.contenedor.Children)
            {
                if (view is CustomLabel)
                {
                    CustomLabel label = (CustomLabel)view;

                    // This match is exact and case-sensitive, unlike the lowercased checks. Only
                    // the first matching label is turned on, and the other toggle is not cleared,
                    // so callers clear the row first with ApagarTodos when needed. An unknown
                    // value changes nothing.
                    if (label.ClassId == value)
                    {
                        (label.Behaviors[0] as ToggleBehavior).IsToggled = true;

                        if (label.ClassId.ToLower() == "c1_no")
                        {
                            this.GridX.IsVisible = false; // No se muestra los campos
                            // A height of 0 collapses the area even if layout still reserves
                            // space.
                            this.GridX.HeightRequest = 0; // Ocultar todos los campos desde código

                            return;
                        }

                        if (label.ClassId.ToLower() == "c1_si")
                        {
                            this.GridX.IsVisible = true; // Se muestra los campos
                            this.GridX.HeightRequest = 100; // Mostrar todos los campos desde código

                            return;
                        }

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Apagar todas las opciones del renglon
        /// </summary>
        public void ApagarTodos()
        {
            foreach (View view in this.contenedor.Children)
            {
                if (view is CustomLabel)
                {
                    // Only the toggles are cleared; GridX keeps its current visibility and height.
                    CustomLabel label = (CustomLabel)view;

                    (label.Behaviors[0] as ToggleBehavior).IsToggled = false;
                }
            }
        }

        /// <summary>
        /// Inicializa el formulario
        /// </summary>
        public void Inicializa()
        {
            foreach (View view in this.contenedor.Children)
            {
                if (view is CustomLabel)
                {
                    CustomLabel label = (CustomLabel)view;

                    // Marks "no" as the default answer. It neither clears "si" nor hides GridX.
                    if (label.ClassId == "c1_no")
                    {
                        (label.Behaviors[0] as ToggleBehavior).IsToggled = true;
                    }
                }
            }
        }
    } // Termina
} // Termina
