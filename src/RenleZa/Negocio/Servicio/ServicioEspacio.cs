/*
 * Passes a page request for spaces, with page number, page size and name filter as given, straight
 * to ServicioWebEspacio and returns its list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.ServiciosWeb;

namespace RenleZa.Negocio.Servicio;

public class ServicioEspacio
{
    public async Task<List<Espacio>> ObtenerPaginaEspaciosServidor(int? pagina, int? elementosPagina, string nombreBusqueda)
    {
        ServicioWebEspacio servicioWeb = new ServicioWebEspacio();
        return await servicioWeb.ObtenerPaginaEspacios(pagina:pagina, elementosPagina:elementosPagina, nombreBusqueda: nombreBusqueda);
    }
}
