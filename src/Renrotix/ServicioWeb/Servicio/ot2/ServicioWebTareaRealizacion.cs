/*
 * Fetches the task realizations with a GET to PATH_TAREA_REALIZACION and maps each
 * TareaRealizacionJson with ToObject. A null response gives null rather than an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio.ot2;

public class ServicioWebTareaRealizacion : ServicioWebBase
{
    public async Task<List<TareaRealizacion>?> ObtenerTareasRealizacion(int? requestTimeOut)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_TAREA_REALIZACION;
        // A non-null timeout is applied in seconds to RequestTimeout before the request. Null
        // leaves it unchanged.
        if (requestTimeOut != null)
        {
            RequestTimeout = TimeSpan.FromSeconds((int)requestTimeOut);
        }
        return (await EjecutarLlamadaWebService<List<TareaRealizacionJson>>(url, Method.Get))
            ?.Select(activoListaJson => activoListaJson.ToObject())
            .ToList();
    }
}
