/*
 * Loads the help centres for one municipality from a web directory into a bindable collection. The
 * constructor creates an empty `Options` collection and starts `ObtenerCentrosDeAyuda` without
 * waiting for it, so entries appear later through the collection's change notifications. Each
 * centre returned is copied into a new model, with an extra `ACCESO` key joined from its id,
 * coordinates and phones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Threading.Tasks;
using PelbeRen.Pages.ViolenciaFamiliar.Models;
using PelbeRen.Hepers;

namespace PelbeRen.Pages.ViolenciaFamiliar
{
    public class CentrosDeAyudaViewModel
    {
        public ObservableCollection<CentroAyudaModel> Options { get; set; }
        /// <summary>
        /// Base address that ends in the `idMunicipio=` query parameter; the municipality id is
        /// appended to it when the request is built.
        /// </summary>
        string URL_CENTROS_AYUDA = Classes.AppConstants.Url("https://vfam.example/msv-evaluacion-directorio/v1/directorio/centroAtencionVictima?idMunicipio=");
        public CentrosDeAyudaViewModel(int municipioId)
        {

            // Created before the load starts, so `GetData` and bindings always get a non-null
            // collection, even while the request is still running.
            Options = new ObservableCollection<CentroAyudaModel>();
            ObtenerCentrosDeAyuda(municipioId);
            
            
        }
        public ObservableCollection<CentroAyudaModel> GetData()
        {
            return Options;
        }
        private async Task ObtenerCentrosDeAyuda(int municipioId)
        {
            try
            {

                // The id is appended as text, for example 15 gives a URL ending in
                // `idMunicipio=15`.
                String URL = URL_CENTROS_AYUDA + municipioId.ToString();
          
                HttpHelper<CentroAyudaModel> Llamada = new HttpHelper<CentroAyudaModel>();
               List<CentroAyudaModel> _centros = await Llamada.GetArrayAsync(URL); 

                // A null result adds nothing, so `Options` stays empty.
                if (_centros != null)
                {
                   
                    foreach (var item in _centros)
                    {
                        Options.Add(new CentroAyudaModel()
                        {
                            idCentroAtencion = item.idCentroAtencion,
                            institucion = item.institucion,
                            nombreServicio = item.nombreServicio,
                            direccion = item.direccion,
                            codigoPostal = item.codigoPostal,
                            telefonos = item.telefonos,
                            diasAtencion = item.diasAtencion,
                            horario = item.horario,
                            latitud = item.latitud,
                            longitud = item.longitud,
                            ACCESO = item.idCentroAtencion.ToString() + "|" + item.latitud + "|" + item.longitud + "|" + item.telefonos
                        });
                    }
                }

            }
            catch (Exception)
            {

              
            }

        }
    }
}
