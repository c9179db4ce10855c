/*
 * Fetches the priority list with a GET to PATH_PRIORIDAD and maps each PrioridadJson with
 * ToObject. A null response gives null rather than an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio.ot2;

public class ServicioWebPrioridad : ServicioWebBase
{
    public async Task<List<Prioridad>?> ObtenerPrioridades(int? requestTimeOut)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_PRIORIDAD;
        // A non-null timeout is applied in seconds to RequestTimeout before the request. Null
        // leaves it unchanged.
        if (requestTimeOut != null)
        {
            RequestTimeout = TimeSpan.FromSeconds((int)requestTimeOut);
        }
        return (await EjecutarLlamadaWebService<List<PrioridadJson>>(url, Method.Get))
            ?.Select(activoListaJson => activoListaJson.ToObject())
            .ToList();
    }
}
