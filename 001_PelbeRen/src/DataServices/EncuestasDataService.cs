/*
 * Sends Encuesta operations to a JSON web API: looking one up by curp, registering one from a
 * CensoDiscapacidadViewModel, updating one answer, and closing one either by id or in full.
 * FactoryModelo.ToModel builds the outgoing bodies, which Newtonsoft.Json serializes, and replies
 * are read as ItemModeloResponse of Encuesta or bool. RegistrarEncuesta and CerrarEncuestaCompleta
 * write the server's Modelo.Id back into the given view model, while ActualizarRespuesta and
 * CerrarEncuesta take the Encuesta id as an int. Each method catches every exception and returns
 * an ItemModeloResponse with IsError true and a Spanish message instead of throwing.
 */
using PelbeRen.Classes;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using PelbeRen.Model.Discapacitados;
using PelbeRen.ViewModels.Discapacitados;
using Newtonsoft.Json;

namespace PelbeRen.DataServices
{
    public class EncuestasDataService : IDisposable
    {
        private HttpClient clienteHttp;

        public EncuestasDataService()
        {
            var baseUrl = AppConstants.Url("https://api.example/");

            HttpClientHandler clientHandler = new HttpClientHandler();

            // Unlike the other data services here, this client sets no Timeout and no
            // ConnectionClose, so HttpClient's defaults apply.
            clienteHttp = new HttpClient(clientHandler);
            clienteHttp.BaseAddress = new System.Uri(baseUrl);
            clienteHttp.DefaultRequestHeaders.Accept.Clear();
            clienteHttp.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<ItemModeloResponse<Encuesta>> GetEncuestaExistente(string curp)
        {
            ItemModeloResponse<Encuesta> respuesta = null;
            try
            {
                // GetStringAsync throws on a non-success status, which lands in the catch below.
                var str = await clienteHttp.GetStringAsync("api/encuestas/get-encuesta-existente?curp=" + curp);

                // A successful body is returned as deserialized, so the server's own IsError and
                // messages reach the caller unchanged.
                respuesta = JsonConvert.DeserializeObject<ItemModeloResponse<Encuesta>>(str);
            }
            catch (Exception)
            {
                respuesta = new ItemModeloResponse<Encuesta>
                {
                    IsError = true,
                    MensajeError = "Se identificó un problema al intentar consultar los registros existentes, inténtelo más tarde.",
                    Mensaje = string.Empty,
                    Modelo = null
                };
            }

            return respuesta;
        }

        public async Task<ItemModeloResponse<CensoDiscapacidadViewModel>> RegistrarEncuesta(CensoDiscapacidadViewModel viewModel)
        {
            ItemModeloResponse<CensoDiscapacidadViewModel> lista = null;

            try
            {
                var str = new StringContent(JsonConvert.SerializeObject(FactoryModelo.ToModel(viewModel)), Encoding.UTF8, "application/json");
                // PostAsync does not throw on an error status, so the body is parsed anyway. A
                // reply without Modelo makes the Id read below throw, which gives the error
                // result.
                var respuesta2 = await clienteHttp.PostAsync("api/encuestas/post-iniciar-encuesta", str);

                var content = await respuesta2.Content.ReadAsStringAsync();
                var respuesta = JsonConvert.DeserializeObject<ItemModeloResponse<Encuesta>>(content);

                // The server's IsError and messages are not copied: whenever Modelo.Id can be
                // read, the result reports success with a fixed message.
                viewModel.Id = respuesta.Modelo.Id;

                lista = new ItemModeloResponse<CensoDiscapacidadViewModel>
                {
                    IsError = false,
                    Mensaje = "El registro se ha guardado correctamente.",
                    MensajeError = string.Empty,
                    Modelo = viewModel
                };
            }
            catch (Exception)
            {
                // The view model is returned even on failure, so the caller keeps the entered
                // data; its Id is unchanged because the assignment above did not run.
                lista = new ItemModeloResponse<CensoDiscapacidadViewModel>
                {
                    IsError = true,
                    MensajeError = "Se identificó un problema al intentar guardar el registro, inténtelo más tarde.",
                    Mensaje = string.Empty,
                    Modelo = viewModel
                };
            }

            return lista;
        }

        /// <summary>
        /// The server's IsError, Mensaje and MensajeError are passed through, and the view model is
        /// returned as it was given.
        /// </summary>
        public async Task<ItemModeloResponse<PreguntaViewModel>> ActualizarRespuesta(PreguntaViewModel viewModel, int encuestaId)
        {
            ItemModeloResponse<PreguntaViewModel> lista = null;

            try
            {
                var str = new StringContent(JsonConvert.SerializeObject(FactoryModelo.ToModel(viewModel, encuestaId)), Encoding.UTF8, "application/json");
                var respuesta2 = await clienteHttp.PostAsync("api/encuestas/post-actualizar-respuesta", str);

                var content = await respuesta2.Content.ReadAsStringAsync();

                // The reply is read as an Encuesta response only for its flags and messages; its
                // Modelo is not used.
                var respuesta = JsonConvert.DeserializeObject<ItemModeloResponse<Encuesta>>(content);

                lista = new ItemModeloResponse<PreguntaViewModel>
                {
                    IsError = respuesta.IsError,
                    Mensaje = respuesta.Mensaje,
                    MensajeError = respuesta.MensajeError,
                    Modelo = viewModel
                };
            }
            catch (Exception)
            {
                lista = new ItemModeloResponse<PreguntaViewModel>
                {
                    IsError = true,
                    MensajeError = "Se identificó un problema al intentar actualizar la respuesta del registro, inténtelo más tarde.",
                    Mensaje = string.Empty,
                    Modelo = viewModel
                };
            }

            return lista;
        }

        /// <summary>
        /// The server's answer is returned; an error status or a thrown exception, such as a
        /// network failure or timeout, gives the error result.
        /// </summary>
        public async Task<ItemModeloResponse<bool>> CerrarEncuesta(int encuestaId)
        {
            ItemModeloResponse<bool> respuesta = null;

            try
            {
                // The id is interpolated into the query string; a non-success status throws in
                // GetStringAsync and lands in the catch.
                var str = await clienteHttp.GetStringAsync($"api/encuestas/get-close-encuesta?encuestaId={encuestaId}");

                respuesta = JsonConvert.DeserializeObject<ItemModeloResponse<bool>>(str);
            }
            catch (Exception)
            {
                respuesta = new ItemModeloResponse<bool>();

                respuesta.IsError = true;
                respuesta.MensajeError = "Se identificó un problema al intentar finalizar el registro, inténtelo más tarde.";
                respuesta.Mensaje = string.Empty;
            }

            return respuesta;
        }

        public async Task<ItemModeloResponse<CensoDiscapacidadViewModel>> CerrarEncuestaCompleta(CensoDiscapacidadViewModel viewModel)
        {
            ItemModeloResponse<CensoDiscapacidadViewModel> respuesta = null;

            try
            {
                var str = new StringContent(JsonConvert.SerializeObject(FactoryModelo.ToModel(viewModel)), Encoding.UTF8, "application/json");
                var respuesta2 = await clienteHttp.PostAsync("api/encuestas/post-close-encuesta-completa", str);

                var content = await respuesta2.Content.ReadAsStringAsync();
                var respuesta1 = JsonConvert.DeserializeObject<ItemModeloResponse<Encuesta>>(content);

                // Id is written before the result is built, so whenever the reply has a Modelo,
                // the view model carries the returned id even when IsError is true.
                viewModel.Id = respuesta1.Modelo.Id;

                respuesta = new ItemModeloResponse<CensoDiscapacidadViewModel>
                {
                    IsError = respuesta1.IsError,
                    Mensaje = respuesta1.Mensaje,
                    MensajeError = respuesta1.MensajeError,
                    Modelo = viewModel
                };
            }
            catch (Exception)
            {
                respuesta = new ItemModeloResponse<CensoDiscapacidadViewModel>
                {
                    IsError = true,
                    MensajeError = "Se identificó un problema al intentar finalizar el registro, inténtelo más tarde.",
                    Mensaje = string.Empty,
                    Modelo = viewModel
                };
            }

            return respuesta;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
