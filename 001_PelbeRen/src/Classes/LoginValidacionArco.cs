using System;
using System.Threading.Tasks;
using PelbeRen.Entities;
using System.Numerics;

namespace PelbeRen.Classes
{
    public class LoginValidacionArco:ObservableObject
    {
        public string m_CURP;
        public string m_correo;
        public int resultado;
		public string accion;
		public string id;
		/// <summary>
		/// Returns 1 when the first record for the CURP has arco equal to 1, and 0 after the
		/// DerechoArco path or any exception.
		/// </summary>
		public async Task<int> ValidaResgistroArco(string cURP, string correoElectronico)
		{
			try
			{
				this.Correo = correoElectronico;
				this.CURP = cURP;
				ValidaArco model = new ValidaArco();

				SinDerArco modelo = new SinDerArco();
				this.SetPageState(AppEnumerators.PageStateEnum.Processing);
				var dato = await ServiceClient.ObtenervalidacionArco(this.CURP);
				// Only the first record is read; an empty result throws here and lands in the
				// catch block.
				model.cveCurp = dato[0].cveCurp;
				model.numNss = dato[0].numNss;
				model.fecNacimiento = dato[0].fecNacimiento;
				model.nomNombre = dato[0].nomNombre;
				model.refApellidoPaterno = dato[0].refApellidoPaterno;
				model.refApellidoMaterno = dato[0].refApellidoMaterno;
				model.desEmail = dato[0].desEmail;
				model.fecAlta = dato[0].fecAlta;
				model.fecBaja = dato[0].fecBaja == null ? "" : dato[0].fecBaja;
				// A null arco counts as 0, so it takes the DerechoArco branch below.
				model.arco = dato[0].arco == null ? 0 : dato[0].arco;
				if (model.arco == 1)
				{
					Utils.ShowMessageAsync("El NSS capturado ya se encuentra bloqueado por solicitud de derechos ARCO y no puede ser consultado desde internet");
					this.SetPageState(AppEnumerators.PageStateEnum.Waiting);
					resultado = 1;
				}
				if (model.arco == 0)
				{
					this.SetPageState(AppEnumerators.PageStateEnum.Processing);
					var digital = await ServiceClient.DerechoArco(this.CURP, Correo);
					// An empty descripcion marks success and id comes from the response; a
					// non-empty one is shown to the user and id keeps its earlier value.
					if (String.IsNullOrEmpty(digital.descripcion))
					{
						modelo.descripcion = digital.descripcion == null ? "" : digital.descripcion;
						id = digital.persona.idAsignacionNss;

					}
					else
                    {
						Utils.ShowMessage(digital.descripcion);
					}
						this.SetPageState(AppEnumerators.PageStateEnum.Waiting);
					resultado = 0;
				}

			}
            catch (Exception)
            {
				// On failure the CURP is passed to BorrarArcolis before DerechoArco is tried once
				// more; if that retry also throws, the result is still 0.
				ServiceClient.BorrarArcoLIsta(ServiciosRest.Servicios.BorrarArcolis, CURP);
				try
                {
					var derecho = await ServiceClient.DerechoArco(this.CURP, Correo);
					id = derecho.persona.idAsignacionNss;

					resultado = 0;
				}
				catch (Exception)
                {
					resultado = 0;
				}

			}
			
			// resultado is a field, so an arco value other than 0 or 1 returns whatever the
			// previous call left in it.
			return resultado;
		}

		#region Propiedades
		public String CURP
		{
			get { return m_CURP; }
			set { m_CURP = value; }

		}
		public String Correo
		{
			get { return m_correo; }
			set { m_correo = value; }
		}

		#endregion
	}
}
