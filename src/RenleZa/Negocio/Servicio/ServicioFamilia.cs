/*
 * Forwards paged family searches to ServicioWebFamilia, passing page number, page size and name
 * filter through as given, and returns its list unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.ServicioWeb.Servicio;

namespace RenleZa.Negocio.Servicio
{
    public class ServicioFamilia
    {
        public async Task<List<Familia>> ObtenerPaginaFamiliasServidor(int? pagina, int? elementosPagina, string nombreBusqueda)
        {
            ServicioWebFamilia servicioWeb = new ServicioWebFamilia();
            return await servicioWeb.ObtenerPaginaFamilias(pagina:pagina, elementosPagina:elementosPagina, nombreBusqueda: nombreBusqueda);
        }
    }
}
