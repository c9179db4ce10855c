/*
 * Fetches the request types with a GET to PATH_SOLICITUD_TIPO and maps each SolicitudTipoJson with
 * ToObject. A null response gives null rather than an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio.ot2;

public class ServicioWebSolicitudTipo : ServicioWebBase
{
    public async Task<List<SolicitudTipo>?> ObtenerSolicitudTipos(int? requestTimeOut = null)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_SOLICITUD_TIPO;
        // The timeout defaults to null, which leaves RequestTimeout unchanged. Otherwise it is set
        // in seconds before the call.
        if (requestTimeOut != null)
        {
            RequestTimeout = TimeSpan.FromSeconds((int)requestTimeOut);
        }
        return (await EjecutarLlamadaWebService<List<SolicitudTipoJson>>(url, Method.Get))
            ?.Select(activoListaJson => activoListaJson.ToObject())
            .ToList();
    }
}
