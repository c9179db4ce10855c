/*
 * Loads service types from the web service and converts the JSON results to model objects. Single
 * and paged lookups go straight to the server. The full list also has an image load started for
 * every node of its tree, and is then sorted by Orden. Image loading walks the tree level by level
 * and keeps no more than MaximaConcurrenciaTareas loads pending in ListaTareasPendiente. That list
 * is shared by all calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using System.Threading;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.ApplicationModel;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioTipoServicio
    {
        /// <summary>
        /// Cap on image loads pending at once; when the list reaches it, the loop waits for one
        /// load to finish.
        /// </summary>
        private int MaximaConcurrenciaTareas = 10;

        /// <summary>
        /// Created on first use and kept between calls, so tasks left from an earlier load stay in
        /// it.
        /// </summary>
        private List<Task> ListaTareasPendiente;

        public async Task<List<TipoServicio>> ObtenerPaginaTipoServicioServidor(int? pagina, int? elementosPagina,
            string nombreBusqueda)
        {
            var swTipoServicio = new RenleZa.ServicioWeb.Servicio.ServicioWebTipoServicio();
            return await swTipoServicio.ObtenerPaginaTiposServicio(pagina, elementosPagina, nombreBusqueda);
        }

        public async Task<TipoServicio> ObtenerServicio(long idServicio)
        {
            // Ids of zero or below are logged and answered with null, and the server is not
            // contacted.
            if (idServicio > 0)
            {
                var sw = new RenleZa.ServicioWeb.Servicio.ServicioWebTipoServicio();
                var tipoServicio = await sw.ObtenerServicio(idServicio);
                return tipoServicio?.ToObject();
            }
            else
            {
                Log.e("Identificador de servicio incorrecto");
            }

            return null;
        }

        public async Task<TipoServicio> ObtenerServicioSolicitudDirecta()
        {
            var sw = new RenleZa.ServicioWeb.Servicio.ServicioWebTipoServicio();
            var tipoServicio = await sw.ObtenerServicioSolicitudDirecta();
            return tipoServicio?.ToObject();
        }
        internal async Task<List<TipoServicio>> ObtenerListaServicios(CancellationToken token, bool mostrarMensaje = true)
        {
            // Instanciamos el servicio web para obtener los servicios
            var sw = new ServicioWeb.Servicio.ServicioWebTipoServicio();
            var listaTiposServicioJson = await sw.ObtenerServicios();
            // A null response from the server gives null here, skips image loading and makes the
            // method return null.
            var listaServicios = listaTiposServicioJson?.Select(servicioJson => servicioJson.ToObject()).ToList();
            if (listaServicios != null)
                await CargarImageneServicios(listaServicios, 0, token);
            // Sorting by Orden happens after the awaited image loads; the result is a new list
            // holding the same objects.
            return listaServicios?.OrderBy(s => s.Orden).ToList();
        }

        private async Task CargarImageneServicios(List<TipoServicio> listaServicios, long level, CancellationToken token)
        {
            // Checked on entry at every level, so a cancelled token throws
            // OperationCanceledException before more loads start.
            token.ThrowIfCancellationRequested();
            if (ListaTareasPendiente == null) ListaTareasPendiente = new List<Task>();
            // Cargamos las imagenes de cada servicio
            foreach (var tipoServicio in listaServicios)
            {
                var tarea = CargarImagenServicio(tipoServicio);
                ListaTareasPendiente.Add(tarea);
                // Example: with 25 services and a cap of 10, starting the tenth waits for any one
                // load and removes it, and each later start repeats this, so at most 10 are
                // pending.
                if (ListaTareasPendiente.Count == MaximaConcurrenciaTareas)
                {
                    var tareaCompleta = await Task.WhenAny(ListaTareasPendiente);
                    ListaTareasPendiente.Remove(tareaCompleta);
                }
            }

            // Levels 0 and 1 wait for every pending load before descending and await each child
            // level; from level 2 on, child levels are started without being awaited.
            if (level < 2)
            {
                await Task.WhenAll(ListaTareasPendiente);
                // Cargamos las imágenes de los hijos de cada nodo 
                foreach (var tipoServicio in listaServicios)
                {
                    if (tipoServicio.ListaHijos != null && tipoServicio.ListaHijos.Count > 0)
                    {
                        await CargarImageneServicios(tipoServicio.ListaHijos, level + 1, token);
                    }
                }
            }
            else
            {
                foreach (var tipoServicio in listaServicios)
                {
                    if (tipoServicio.ListaHijos != null && tipoServicio.ListaHijos.Count > 0)
                    {
                        CargarImageneServicios(tipoServicio.ListaHijos, level + 1, token).ConfigureAwait(false);
                    }
                }
            }
        }

        private async Task CargarImagenServicio(TipoServicio tipoServicio)
        {
            // Both the server lookup and the assignment to Imagen run through MAUI's MainThread
            // helper on the main thread.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var servicioDocumento = new ServicioDocumento();

                // A node with no IdImagen gets the name of a default icon instead of a server
                // image.
                if (tipoServicio.IdImagen != null)
                    tipoServicio.Imagen = await servicioDocumento.ObtenerImagenServidor((long)tipoServicio.IdImagen);
                else
                    tipoServicio.Imagen = "icono_defecto_servicio";
            });
        }
    }
}
