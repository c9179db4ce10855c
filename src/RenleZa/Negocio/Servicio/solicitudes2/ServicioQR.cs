/*
 * Resolves a QR code through the web service into the space, zone and object it refers to,
 * converted from their JSON models.
 */
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.ModeloJson;
using System.Threading.Tasks;
using System.Net;

namespace RenleZa.Negocio.Servicio.solicitudes2
{
    public class ServicioQR
    {
        public async Task<(Espacio espacio, Zona zona, Objeto objeto)> LeerQR(string codigoQR)
        {
            // A blank or whitespace code is logged and rejected with a translated ElneTia, and the
            // server is never called.
            if(!string.IsNullOrWhiteSpace(codigoQR))
            {
                var sw = new ServicioWeb.Servicio.solicitudes2.ServicioWebQR();
                (EspacioJson espacioJson, ZonaJson zonaJson, ObjetoJson objetoJson) resultado;
                // A 404 from the server becomes a translated ElneTia for an unrecognized QR
                // format, and any other error passes through.
                try
                {
                    resultado = await sw.LeerQR(codigoQR);
                }
                catch (ServicioWeb.WebServiceException e) when (e.HttpStatusCode == HttpStatusCode.NotFound)
                {
                    throw new ElneTia(Traductor.Traducir("formularioSolicitud.error.formatoQRNoReconocido"));
                }
                var (espacioJson, zonaJson, objetoJson) = resultado;
                // Any of the three parts may be absent, and missing ones stay null in the returned
                // tuple.
                return (espacioJson?.ToObject(), zonaJson?.ToObject(), objetoJson?.ToObject());
            }
            else
            {
                Log.e("Código QR vacío");
                throw new ElneTia(Traductor.Traducir("formularioSolicitud.qrVacio"));
            }
        }
    }
}
