/*
 * Wraps the request web services for creating, reading and receiving requests, converting between
 * the Solicitud model and SolicitudJson. Invalid input is answered with a log line, and for
 * creation also a toast and the value -1, instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.Modelo;
using RenleZa.ServicioWeb.Servicio;
using RenleZa.ServicioWeb.Servicio.solicitudes2;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioSolicitud
    {
        /// <summary>
        /// Creates the request through ServicioWebGMantenimiento with the model as it is, unlike
        /// AltaSolicitud, which converts to SolicitudJson first.
        /// </summary>
        public async Task<long?> AltaSolicitudServidor(Solicitud solicitud)
        {
            ServicioWebGMantenimiento servicioWebGMantenimiento = new ServicioWebGMantenimiento();
            long? idSolicitudRenrotix = await servicioWebGMantenimiento.AltaSolicitud(solicitud);
            return idSolicitudRenrotix;
        }

        public async Task<Solicitud> ObtenerSolicitud(long idSolicitud)
        {
            // Ids of zero or less are logged and give null without any call. A null JSON answer
            // also gives null.
            if (idSolicitud > 0)
            {
                ServicioWebSolicitud servicioWebSolicitud = new ServicioWebSolicitud();
                SolicitudJson solicitudJson = await servicioWebSolicitud.ObtenerSolicitud(idSolicitud);
                return solicitudJson?.ToObject();
            }
            else
            {
                Log.e("Identificador de solicitud incorrecto");
                return null;
            }
        }

        public async Task<List<Solicitud>> ObtenerSolicitudesUsuario()
        {
            ServicioWebSolicitud servicioWebSolicitud = new ServicioWebSolicitud();
            List<SolicitudJson> solicitudes = await servicioWebSolicitud.ObtenerSolicitudesUsuario();
            // A null list from the service is returned as null, not as an empty list.
            return solicitudes?.Select((solicitudJson) => solicitudJson.ToObject()).ToList();
        }

        /// <summary>
        /// A request needs both a service and non-blank text. Otherwise it logs, shows a toast and
        /// returns -1, which callers can tell apart from a real id or a null answer.
        /// </summary>
        public async Task<long?> EnviarSolicitudDirecta(TipoServicio servicioSolicitudDirecta, string textoSolicitudDirecta)
        {
            Solicitud solicitud = new Solicitud();
            if (servicioSolicitudDirecta != null && !string.IsNullOrWhiteSpace(textoSolicitudDirecta))
            {
                solicitud.Servicio = servicioSolicitudDirecta;
                solicitud.Descripcion = textoSolicitudDirecta;
                return await this.AltaSolicitud(solicitud);
            }
            else
            {
                Log.e("Servicio nulo o textoSolicitud vacío");
                UtilidadesDialogos.Toast(Traductor.Traducir("serviciosWeb.error.errorInterno"));
                return -1;
            }
        }

        public async Task<long?> AltaSolicitud(Solicitud solicitud)
        {
            ServicioWebSolicitud servicioWebSolicitud = new ServicioWebSolicitud();
            // A null request gives -1 with a toast instead of a service call.
            if (solicitud != null)
            {
                SolicitudJson solicitudJson = SolicitudJson.Parse(solicitud);
                return await servicioWebSolicitud.AltaSolicitud(solicitudJson);
            }
            else
            {
                Log.e("Solicitud nula");
                UtilidadesDialogos.Toast(Traductor.Traducir("solicitudsWeb.error.errorInterno"));
                return -1;
            }
        }

        /// <summary>
        /// Passes the acceptance flag and remarks unchanged and returns the request as the server
        /// answers.
        /// </summary>
        public async Task<Solicitud> RecepcionarSolicitud(long? idSolicitud, bool recepcionAceptada, string observaciones)
        {
            ServicioWebSolicitud servicioWebSolicitud = new ServicioWebSolicitud();
            return await servicioWebSolicitud.Recepcionar(idSolicitud, recepcionAceptada, observaciones);
        }
    }
}
