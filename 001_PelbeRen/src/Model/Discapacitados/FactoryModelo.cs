/*
 * Extension methods that turn the disability census view models into Encuesta and
 * EncuestaRespuestas models. The survey mapping copies fields one to one and parses the birth date
 * with es-MX rules. It then derives the age and its unit code from that date and the sex code from
 * the CURP, and converts each question's answers to short values.
 */
using PelbeRen.ViewModels.Discapacitados;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PelbeRen.Model.Discapacitados
{
    public static class FactoryModelo
    {
        /// <summary>
        /// Convert.ToInt16 throws if a value cannot be converted or does not fit in a short.
        /// </summary>
        public static EncuestaRespuestas ToModel(this PreguntaViewModel viewModel, int encuestaId) => new EncuestaRespuestas
        {
            Id = encuestaId,
            OrigenDificultad = Convert.ToInt16(viewModel.RespuestaOrigenDificultad),
            TipoDificultad = Convert.ToInt16(viewModel.RespuestaDificultad),
            Pregunta = Convert.ToInt16(viewModel.NumeroPregunta)
        };

        public static Encuesta ToModel(this CensoDiscapacidadViewModel viewModel)
        {
            var encuesta =  new Encuesta
            {
                CodigoPostal = viewModel.CodigoPostal,
                NSS = viewModel.NSS,
                FechaNacimiento = GetFechaNacimiento(viewModel.FechaNacimiento),
                CurpDiscapacitado = viewModel.CurpDiscapacitado,
                CurpUsuarioSesion = viewModel.CurpUsuarioSesion,
                EmailDiscapacitado = viewModel.EmailDiscapacitado,
                EmailUsuarioSesion = viewModel.EmailUsuarioSesion,
                EscolaridadSeleccionada = viewModel.EscolaridadSeleccionada,
                EsEncuestaDeOtraPersona = viewModel.EsEncuestaDeOtraPersona,
                EsEncuestaPendiente = viewModel.EsEncuestaPendiente,
                GrupoFamiliar = viewModel.GrupoFamiliar,
                Renapo = viewModel.Renapo,
                Id = viewModel.Id,
                InstitucionSeleccionada = viewModel.InstitucionSeleccionada,
                NombreDiscapacitado = viewModel.NombreDiscapacitado,
                ParentescoSeleccionado = viewModel.ParentescoSeleccionado,
                RespuestaDependiente = viewModel.RespuestaDependiente,
                RespuestaHablaOtraLengua = viewModel.RespuestaHablaOtraLengua,
                RespuestaLaboraActualmente = viewModel.RespuestaLaboraActualmente,
                RespuestaUsaAlgunAparato = viewModel.RespuestaUsaAlgunAparato,
            };

            // Receives the unit code from GetCalcularEdad: 0 for no date, 2 for months, 3 for
            // years.
            short codigoEdad = 0;
            encuesta.Edad = GetCalcularEdad(encuesta.FechaNacimiento, ref codigoEdad);
            encuesta.ClaveEdad = codigoEdad;

            // The eleventh CURP character (index 10) decides the code: "H" gives 1 and anything
            // else gives 2. Substring throws if CurpDiscapacitado is null or shorter than 11
            // characters.
            encuesta.ClaveSexo = Convert.ToInt16(encuesta.CurpDiscapacitado.Substring(10,1) == "H" ? 1 : 2);

            // With null or empty Preguntas, EncuestaRespuestas stays null rather than becoming an
            // empty list.
            if (viewModel.Preguntas != null && viewModel.Preguntas.Count > 0)
            {
                var lstRespuestas = new List<EncuestaRespuestas>();
                foreach(var pregunta in viewModel.Preguntas)
                {
                    lstRespuestas.Add(new EncuestaRespuestas
                    {
                        Id = viewModel.Id,
                        Pregunta = Convert.ToInt16(pregunta.NumeroPregunta),
                        OrigenDificultad = Convert.ToInt16(pregunta.RespuestaOrigenDificultad),
                        TipoDificultad = Convert.ToInt16(pregunta.RespuestaDificultad)
                    });
                }

                encuesta.EncuestaRespuestas = lstRespuestas;
            }

            return encuesta;
        }

      /// <summary>
      /// Parses with es-MX rules, so the day comes before the month: "05/03/1990" reads as 5 March
      /// 1990. Unparsable text throws FormatException, and null gives DateTime.MinValue.
      /// </summary>
      private static DateTime GetFechaNacimiento(string fecha) => Convert.ToDateTime(fecha, new CultureInfo("es-MX"));

      /// <summary>
      /// Returns completed years with codigoEdad 3, or completed months with codigoEdad 2 when
      /// under one year; year 1 marks a missing date and gives 0 with code 0.
      /// </summary>
      public static short GetCalcularEdad(DateTime fechaNacimiento, ref short codigoEdad)
      {
        if (fechaNacimiento.Year == 1)
        {
            codigoEdad = 0;
            return 0;
        }
                            
        var fechaActual = DateTime.Now;
        int edad = fechaActual.Year - fechaNacimiento.Year;

        codigoEdad = 3;
        //Si está en antes de su cumpleaños, le quitarmos 1 año
        if (fechaActual.Month < fechaNacimiento.Month || (fechaActual.Month == fechaNacimiento.Month && fechaActual.Day < fechaNacimiento.Day))
        {
            codigoEdad = 3;
            edad--;
        }

        // Example: birth month 11, day 20 and current month 3, day 10 of the next year give 1 − 1
        // = 0 years. The months are then (3 − 11) + 12 × 1 = 4, and day 10 < 20 lowers that to 3.
        if (edad == 0)
        {
            codigoEdad = 2;
            edad = Math.Abs((fechaActual.Month - fechaNacimiento.Month) + 12 * (fechaActual.Year - fechaNacimiento.Year));

            if (fechaActual.Day < fechaNacimiento.Day)
            {
                edad--;
            }
        }

        return Convert.ToInt16(edad);
      }
   }
}
