/*
 * Shows a fixed privacy notice. The constructor loads the compiled XAML, binds an
 * AvisoPrivacidadViewModel, and then puts the text from GetMessage into the MessageBox element.
 * GetMessage returns the same string on every call: an intro paragraph, a numbered list of
 * fourteen services, two paragraphs about data transfers, and a pointer to the full notice.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelbeRen
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AvisoPrivacidadPage : ContentPage
    {
        public AvisoPrivacidadPage()
        {
            InitializeComponent();
            // The view model gets this page's Navigation object, so any page moves it makes run on
            // this page's navigation stack.
            BindingContext = new AvisoPrivacidadViewModel(this.Navigation);
            this.Appearing += (object sender, EventArgs e) =>
            {
            };

            // MessageBox is created by InitializeComponent, so this assignment has to come after
            // that call; any earlier and the field would still be null.
            MessageBox.Text = GetMessage();
        }

        private string GetMessage()
        {
            // Builds the text in a fixed order and ends every paragraph with "\n\n". The result
            // therefore ends with a blank line. The item numbers 1 to 14 are typed into the text,
            // not counted by code, so adding or removing an item means renumbering by hand.
            StringBuilder sb = new StringBuilder();
            sb.Append("Los datos personales recabados tienen como finalidad ayudar a los usuarios para que sin necesidad de acudir personalmente a alguna oficina del Instituto pueda:");
            sb.Append("\n\n");
            sb.Append("1.- Consultar el Número de Seguridad Social.");
            sb.Append("\n\n");
            sb.Append("2.- Realizar el alta o cambio de clínica.");
            sb.Append("\n\n");
            sb.Append("3.- Consultar la vigencia de derechos.");
            sb.Append("\n\n");
            sb.Append("4.- Agendar una cita de medicina familiar.");
            sb.Append("\n\n");
            sb.Append("5.- Agendar una cita dental.");
            sb.Append("\n\n");
            sb.Append("6.- Revisar citas agendadas.");
            sb.Append("\n\n");
            sb.Append("7.- Requisitar el cuestionario CHKT, para obtener información general de su salud.");
            sb.Append("\n\n");
            sb.Append("8.- Tramitar el permiso COVID-19.");
            sb.Append("\n\n");
            sb.Append("9.- Tramitar la incapacidad por maternidad.");
            sb.Append("\n\n");
            sb.Append("10.- Consultar el estado de salud de su familiar o paciente, así como su ubicación en el hospital.");
            sb.Append("\n\n");
            sb.Append("11.- Estimar la probabilidad de agravamiento ante un posible contagio de COVID-19.");
            sb.Append("\n\n");
            sb.Append("12.- Consultar las incapacidades registradas ante el Instituto.");
            sb.Append("\n\n");
            sb.Append("13.- Obtener Reporte Personalizado de Cotización en el DRARONO (RPCI).");
            sb.Append("\n\n");
            sb.Append("14.- Obtener una Licencia 140 Bis.");
            sb.Append("\n\n");
            // From here on the text covers data transfers and then points to where the full notice
            // is published.
            sb.Append("Se informa que no se realizarán transferencias de datos personales, salvo aquéllas que sean necesarias para atender requerimientos de información de una autoridad competente, que estén debidamente fundados y motivados.");
            sb.Append("\n\n");
            sb.Append("Por cuanto hace a los datos proporcionados para el cuestionario Covid-19, así como para la Incapacidad por Materidad, específicamente la cuenta CLABE, le informamos que se realizará transferencia al Banco de México para comprobar que la misma, asociada a la cuenta bancaria proporcionada, pertenece al solicitante.");
            sb.Append("\n\n");
            sb.Append("Usted podrá consultar el aviso de privacidad integral que se encuentra publicado en: http://www.instituto.example/avisos-privacidad.");
            sb.Append("\n\n");
            return sb.ToString();
        }
    }
}
