/*
 * Client calls for work orders (OT) against the server in Nucleo.Ajustes.UrlServidor: listing,
 * reading, assigning, locking, updating, closing and creating corrective ones. Each public method
 * builds a URL from a path constant and collects any query parameters. It passes them to the
 * inherited EjecutarLlamadaWebService and maps any OTJson result to the model with ToObject. The
 * count and page calls share two private helpers that turn screen filters and sort orders into
 * JSON strings, and both add the current user's id to the filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using Newtonsoft.Json;
using RestSharp;

namespace RenleZa.ServicioWeb.Servicio.ot2;

public class ServicioWebOT : ServicioWebBase
{
    /// <summary>
    /// Names of the query parameters the server reads. COUNT and CERRAR are path segments appended
    /// to URLs.
    /// </summary>
    public const string PARAMETRO_PAGINA = "PAGINA";
    public const string PARAMETRO_FILTROS = "FILTROS";
    public const string PARAMETRO_OT = "OT";

    public const string PARAMETRO_ORDENACION = "ORDENACION";
    public const string PARAMETRO_ELEMENTOS_PAGINA = "ELEMENTOS_PAGINA";
    public static string COUNT = "count";
    public static string CERRAR = "cerrar";

    public const string PARAMETRO_ID_OT = "ID_OT";
    public const string PARAMETRO_ASUNTO = "ASUNTO";
    public const string PARAMETRO_OBSERVACIONES = "OBSERVACIONES";

    /// <summary>
    /// Asks the count endpoint how many OTs match. Filters and ordering are built exactly as in
    /// ObtenerPaginaOTs, so both requests describe the same list.
    /// </summary>
    public async Task<int> ObtenerNumeroOTs(Dictionary<string, object> filtrosPantalla,
        List<OrdenListaOT>? ordenacion)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT + "/" + COUNT;

        // Copies the screen filters so adding id_usuario leaves the caller's dictionary untouched.
        // Add throws if the caller already supplied an id_usuario key. Because this key is always
        // present, the filters parameter is always sent.
        var filtrosUsuario = new Dictionary<string, object>(filtrosPantalla);
        filtrosUsuario.Add("id_usuario",Nucleo.Ajustes.IdUsuario.ToString());

        var parametros = new List<KeyValuePair<string, string>>();
        var filtrosJson = FiltrosListaOTsToListaFiltrosJson(filtrosUsuario);
        if (filtrosJson != null) parametros.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, filtrosJson));

        var ordenacionesJson = OrdenacionesListaOTsToListaOrdenacionesJson(ordenacion);
        if (ordenacionesJson != null)
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ORDENACION, ordenacionesJson));

        return await EjecutarLlamadaWebService<int>(url, Method.Get, parametros);
    }

    public async Task<List<OT>?> ObtenerPaginaOTs(int? pagina, int? numeroElementosPorPagina,
        Dictionary<string, object> filtrosPantalla, List<OrdenListaOT>? ordenacionPantalla)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT;
        var filtrosUsuario = new Dictionary<string, object>(filtrosPantalla);
        filtrosUsuario.Add("id_usuario",Nucleo.Ajustes.IdUsuario.ToString());
        
        var parametros = new List<KeyValuePair<string, string>>();
        var filtrosJson = FiltrosListaOTsToListaFiltrosJson(filtrosUsuario);
        if (filtrosJson != null) parametros.Add(new KeyValuePair<string, string>(PARAMETRO_FILTROS, filtrosJson));

        var ordenacionesJson = OrdenacionesListaOTsToListaOrdenacionesJson(ordenacionPantalla);
        if (ordenacionesJson != null)
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ORDENACION, ordenacionesJson));

        // Page and page size are sent only when given. With both null, the request carries only
        // filters and ordering.
        if (pagina != null) parametros.Add(new KeyValuePair<string, string>(PARAMETRO_PAGINA, pagina.ToString()));

        if (numeroElementosPorPagina != null)
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ELEMENTOS_PAGINA,
                numeroElementosPorPagina.ToString()));

        // A null response yields null rather than an empty list. Each item is mapped with
        // ToObject(false), whereas the single-OT calls pass true.
        return (await EjecutarLlamadaWebService<List<OTJson>>(url, Method.Get, parametros))
            ?.Select(activoListaJson => activoListaJson.ToObject(false))
           .ToList();
    }

    private string? FiltrosListaOTsToListaFiltrosJson(Dictionary<string, object>? filtros)
    {
        var conversor = new ConversorJson(ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter);
        // Null or empty filters yield null so callers omit the parameter. The two converters
        // control how DateTime and TimeSpan values in the filters are serialized.
        return filtros != null && filtros.Count > 0 ? conversor.ToJson(filtros) : null;
    }

    private string? OrdenacionesListaOTsToListaOrdenacionesJson(List<OrdenListaOT>? ordenaciones)
    {
        Dictionary<string, bool>? ordenacionJson = null;
        if (ordenaciones != null && ordenaciones.Count > 0)
        {
            ordenacionJson = new Dictionary<string, bool>();
            foreach (var ordenListaOt in ordenaciones)
            {
                // Maps field name to ascending flag: a single descending order on field fecha
                // becomes {"fecha": false}. Add throws if two orders name the same field.
                ordenacionJson.Add(ordenListaOt.Campo, ordenListaOt.Ascendente);
            }
        }

        var conversor = new ConversorJson(ConversorJson.DateTimeJsonConverter, ConversorJson.TimeSpanToDateJsonConverter);
        // Null when no orders were given, so the ordering parameter is left out.
        return ordenacionJson != null && ordenacionJson.Count > 0 ? conversor.ToJson(ordenacionJson) : null;
    }

    public async Task<OT?> ObtenerOT(long idOT)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT + "/" + idOT;
        var ot = await EjecutarLlamadaWebService<OTJson>(url, RestSharp.Method.Get);
        return ot?.ToObject(true);
    }

    public async Task<ResultadoAsignar?> AsignarOT(long idOT, long? idTecnicoAsignar)
    {
        // With idOT 42 and technician 7 the path ends in /42/asignar/7. With no technician it ends
        // in /42/asignar.
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT + "/" + idOT + "/asignar" +
                     (idTecnicoAsignar != null ? "/" + idTecnicoAsignar : "");
        return (await EjecutarLlamadaWebService<ResultadoAsignarJson>(url, Method.Post)).ToObject();
    }

    /// <summary>
    /// Unassign, lock and unlock are POSTs with no body, each returning a DateTime deserialized
    /// from the response.
    /// </summary>
    public async Task<DateTime> DesasignarOT(long idOT)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT + "/" + idOT + "/desasignar";

        return await EjecutarLlamadaWebService<DateTime>(url, Method.Post);
    }

    public async Task<ResultadoAsignacionOTs> ObtenerAsignacionDeOTs(
        Dictionary<long?, DateTime?> listaOTsEnLocal)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT +
                  "/obtenerAsignacion";

        // The local OTs travel as the PUT body, a dictionary from OT id to a DateTime, and the
        // server's answer is mapped to the model.
        return (await EjecutarLlamadaWebService<ResultadoAsignacionOTsJson>(url, Method.Put, listaOTsEnLocal))
            .ToObject();
    }

    public async Task<DateTime> BloquearOT(long idOT)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT + "/" + idOT + "/bloquear";

        return await EjecutarLlamadaWebService<DateTime>(url, Method.Post);
    }

    public async Task<DateTime> DesbloquearOT(long idOT)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT + "/" + idOT + "/desbloquear";

        return await EjecutarLlamadaWebService<DateTime>(url, Method.Post);
    }

    public async Task<OT?> ActualizarOT(OT ot, long? idTecnico)
    {
        string url;
        // Only when the configured version is at or above VERSION_RENROTIX_12_6 is the technician
        // id appended as a path segment. For older versions, or when idTecnico is null, the URL is
        // the bare OT path and idTecnico is not sent.
        if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Nucleo.Ajustes.VersionRenrotix,
                Constantes.VERSION_RENROTIX_12_6))
        {
            url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT + (idTecnico.HasValue ? $"/{idTecnico}" : null);
        }
        else
        {
            url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT;
        }

        // The OT is converted to OTJson and sent as the PUT body. The returned OTJson is mapped
        // back with ToObject(true).
        var json = OTJson.Parse(ot);
        var otJson = await EjecutarLlamadaWebService<OTJson>(url, Method.Put, json);
        json.ToString();
        return otJson!.ToObject(true);
    }

    public async Task<long?> CrearOTCorrectiva(long? idOT, string? asunto, string? observaciones)
    {
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_APP_OT + "/crearOtCorrectiva";
        var parametros = new List<KeyValuePair<string, string>>();
        // Id, subject and observations are each sent as a GET parameter only when non-null. The
        // server answers with a nullable id.
        if (idOT != null)
        {
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ID_OT, idOT.ToString()));
        }

        if (asunto != null)
        {
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_ASUNTO, asunto));
        }

        if (observaciones != null)
        {
            parametros.Add(new KeyValuePair<string, string>(PARAMETRO_OBSERVACIONES, observaciones.ToString()));
        }

        return await EjecutarLlamadaWebService<long?>(url, Method.Get, parametros);
    }

    public async Task<OT?> CerrarOTOnline(long idOT)
    {
        // Uses the PATH_OT_V2 route: idOT 42 ends in /42/cerrar. A null response yields null.
        var url = Nucleo.Ajustes.UrlServidor + "/" + ConstantesServicioWeb.PATH_OT_V2 + "/" + idOT + "/" + CERRAR;
        return (await EjecutarLlamadaWebService<OTJson>(url, Method.Post))?.ToObject(true);
    }

}
