/*
 * Stores work orders (OT) in the local SQLite database and reads them back as OT models, using the
 * query helpers inherited from BaseDatosModeloBase and turning each OTDAO into an OT with
 * ToObject(simplificado). A filtered read runs in two stages: FiltrosObtenerOTs turns id, state,
 * date and flag filters into a WHERE clause, and FiltrosObtenerOtsPostQuery then narrows the
 * fetched rows in memory by text fields, loading the request type, operations and objects of each
 * order as it goes. Guardar and Eliminar run inside a transaction on DataBase.Conexion and handle
 * the order row together with its child collections through the child BaseDatos classes. The
 * document helpers keep the ot_documento and ot_documento_gama link tables in step, removing a
 * document row and its file only when no other order links that document. Small UPDATE and SELECT
 * EXISTS statements read and set the sync flags of one order.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.AtributosLibres;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Persistencia.ModeloDAO;
using RenleZa.Persistencia.ModeloDAO.ot2;
using SQLite;
using System.Globalization;
using System.Text;

namespace RenleZa.Persistencia.BaseDatos.ot2
{
    /// <summary>
    /// Data access for the ot table and the tables that hang off it; shares the connection,
    /// DataBase.Conexion, with the child BaseDatos classes it creates, so their writes fall inside
    /// the transactions opened here.
    /// </summary>
    public class BaseDatosOT : BaseDatosModeloBase
    {
        public BaseDatosOT()
        {
        }

        /// <summary>
        /// Looks the order up by its local app id, not the server id; the null-conditional call
        /// returns null instead of throwing when no DAO comes back.
        /// </summary>
        public async Task<OT> ObtenerConIdAppAsync(long idApp, bool simplificado)
        {
            return (await FindByIdAppAsync<OTDAO>(idApp))?.ToObject(simplificado);
        }

        /// <summary>
        /// Looks the order up by its server id column. Because idOT is a long, the concatenated
        /// text is only digits and an optional minus sign, e.g. 42 gives "SELECT * FROM ot WHERE id
        /// = 42".
        /// </summary>
        public async Task<OT> ObtenerAsync(long idOT, bool simplificado)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM ot");
            sbQuery.Append(" WHERE id = " + idOT);
            return (await FindByQueryAsync<OTDAO>(sbQuery.ToString()))?.ToObject(simplificado);
        }

        /// <summary>
        /// Synchronous counterpart of ObtenerAsync(long, bool), with identical SQL; yields null
        /// when FindByQuery gives null.
        /// </summary>
        public OT Obtener(long idOT, bool simplificado)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM ot");
            sbQuery.Append(" WHERE id = " + idOT);
            return FindByQuery<OTDAO>(sbQuery.ToString())?.ToObject(simplificado);
        }

        /// <summary>
        /// Filters combine with AND across both stages: the SQL stage handles ids, states, dates
        /// and flags, and the in-memory stage handles name and text matches that need related rows.
        /// A key unknown to both stages has no effect.
        /// </summary>
        public async Task<List<OT>> ObtenerAsync(Dictionary<string, object> filtros, bool simplificado)
        {
            StringBuilder sbQuery = new StringBuilder();
            // The alias "ot" is needed because every condition from FiltrosObtenerOTs is prefixed
            // with "ot." and the EXISTS subqueries correlate on ot.id.
            sbQuery.Append("SELECT * FROM ot ot");
            // Comes back null for a null or empty dictionary and as an empty string when no key is
            // recognised; both skip the WHERE clause, so every row is fetched.
            string fitrosWhere = FiltrosObtenerOTs(filtros);
            if (!string.IsNullOrEmpty(fitrosWhere))
            {
                sbQuery.Append(" WHERE ").Append(fitrosWhere);
            }
            List<OTDAO> listaOtDAOs = await EjecutarQueryTablaAsync<OTDAO>(sbQuery.ToString());
            // Runs after the SQL so that the more costly per-row lookups only see rows that
            // already passed the SQL conditions.
            listaOtDAOs = FiltrosObtenerOtsPostQuery(listaOtDAOs, filtros);
            return listaOtDAOs.Select(dao => dao.ToObject(simplificado)).ToList();
        }

        /// <summary>
        /// Applies the text filters one after another to a working list, each step replacing the
        /// list with its survivors, so the order of keys in the dictionary does not change the
        /// final set. A null or empty dictionary, or keys not listed here, return the input
        /// unchanged.
        /// </summary>
        private List<OTDAO> FiltrosObtenerOtsPostQuery(List<OTDAO> listaOtDAOs, Dictionary<string, object>? filtros)
        {
            // These helpers are created once per call and reused for every order and every filter
            // below, instead of once per row.
            BaseDatosOTObjeto baseDatosOTObjeto = new BaseDatosOTObjeto();
            BaseDatosOTOperacion baseDatosOTOperacion = new BaseDatosOTOperacion();
            BaseDatosSolicitudTipo baseDatosSolicitudTipo = new BaseDatosSolicitudTipo();
            List<OTDAO> listaOtDAOsFiltrada = new List<OTDAO>();
            if (filtros != null && filtros.Count > 0)
            {
                foreach (var filtro in filtros)
                {
                    switch (filtro.Key)
                    {
                        // An order passes when either its observations or its subject matches; a
                        // blank field never matches on its own.
                        case "asunto_observaciones":
                            listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                (!string.IsNullOrWhiteSpace(otDAO.Observaciones) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.Observaciones, filtro.Value.ToString())) ||
                                (!string.IsNullOrWhiteSpace(otDAO.Asunto) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.Asunto, filtro.Value?.ToString()))
                            ).ToList();
                            break;
                        case "comentario_tecnico":
                            listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                !string.IsNullOrWhiteSpace(otDAO.ComentariosTecnico) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.ComentariosTecnico, filtro.Value?.ToString())
                            ).ToList();
                            break;
                        case "nombre_referencia_espacio_zona":
                            // When the matching id filter is also present the SQL stage has
                            // already restricted by that id, so the name filter is skipped;
                            // continue here moves on to the next dictionary entry, as it applies
                            // to the enclosing foreach, not the switch.
                            if (filtros.ContainsKey("id_espacio_zona"))
                                continue;
                            // The field searched depends on the server version in Ajustes. From
                            // VERSION_RENROTIX_12_6_2 on, only the identifier name is used. From
                            // VERSION_RENROTIX_12_6, either the recursive reference or the
                            // recursive name may match. Earlier servers fall back to the
                            // identifier name.
                            if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6_2))
                            {
                                listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                    (
                                        !string.IsNullOrWhiteSpace(otDAO.NombreIdentificadorEspacio) &&
                                        UtilidadesPersistencia.CompararCadenas(otDAO.NombreIdentificadorEspacio, filtro.Value?.ToString())
                                    )
                                ).ToList();
                            }
                            else if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                            {
                                // Either field suffices; an order whose recursive reference and
                                // recursive name are both blank is dropped.
                                listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                    (
                                        !string.IsNullOrWhiteSpace(otDAO.ReferenciaRecursivaEspacio) &&
                                        UtilidadesPersistencia.CompararCadenas(otDAO.ReferenciaRecursivaEspacio, filtro.Value?.ToString())
                                    )
                                    ||
                                    (
                                        !string.IsNullOrWhiteSpace(otDAO.NombreRecursivoEspacio) &&
                                        UtilidadesPersistencia.CompararCadenas(otDAO.NombreRecursivoEspacio, filtro.Value?.ToString())
                                    )
                                ).ToList();
                            }
                            else
                            {
                                // Same match as the newest branch, on the identifier name only.
                                listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                    (!string.IsNullOrWhiteSpace(otDAO.NombreIdentificadorEspacio) &&
                                    UtilidadesPersistencia.CompararCadenas(otDAO.NombreIdentificadorEspacio, filtro.Value?.ToString()))
                                ).ToList();
                            }
                            break;
                        case "nombre_referencia_zona":
                            // id_zona is handled in SQL against both the order's zone and its
                            // operations' zones, so the name filter adds nothing then.
                            if (filtros.ContainsKey("id_zona"))
                                continue;
                            // A fresh list per filter, so survivors of an earlier loop-based
                            // filter are not carried in twice.
                            listaOtDAOsFiltrada = new List<OTDAO>();
                            string? valorFiltroZona = filtro.Value?.ToString();
                            foreach (OTDAO otDAO in listaOtDAOs)
                            {
                                // One request-type lookup per order. An order with no
                                // IdSolicitudTipo, or whose type is not found, gets null here and
                                // neither branch runs, so it is left out of the result.
                                SolicitudTipo? solicitudTipo = otDAO.IdSolicitudTipo == null ? null : baseDatosSolicitudTipo.Obtener((long)otDAO.IdSolicitudTipo);
                                if (solicitudTipo != null)
                                    if (Categoria.Preventivo.Id.Equals(solicitudTipo.IdCategoriaSolicitudOT))
                                    {
                                        // Preventive orders are matched on any of their
                                        // operations' zone names, the rest on the order's own zone
                                        // name. For filter "B2", a preventive order with
                                        // operations in zones A1 and B2 passes, while a corrective
                                        // order whose own zone is A1 does not.
                                        if (baseDatosOTOperacion.ObtenerOperacionesDAO(otDAO.Id).Any(operacionDAO =>
                                            UtilidadesPersistencia.CompararCadenas(operacionDAO.NombreIdentificadorZona, valorFiltroZona)
                                        ))
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrWhiteSpace(otDAO.NombreIdentificadorZona)
                                            && UtilidadesPersistencia.CompararCadenas(otDAO.NombreIdentificadorZona, valorFiltroZona)
                                        )
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                            }
                            // The filtered list replaces the working list, so later filters only
                            // see orders that passed this one.
                            listaOtDAOs = listaOtDAOsFiltrada;
                            break;
                        case "nombre_tipo_servicio":
                            // The simple text filters from here on each test one column of the
                            // order row itself and drop rows where that column is blank.
                            listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                !string.IsNullOrWhiteSpace(otDAO.NombreServicioTipo) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.NombreServicioTipo, filtro.Value?.ToString())
                            ).ToList();
                            break;
                        case "nombre_grupo_tecnicos":
                            listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                !string.IsNullOrWhiteSpace(otDAO.NombreGrupoTecnicos) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.NombreGrupoTecnicos, filtro.Value?.ToString())
                            ).ToList();
                            break;
                        case "usuario_tecnico_asignado":
                            listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                !string.IsNullOrWhiteSpace(otDAO.NombreUsuarioTecnicoResponsable) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.NombreUsuarioTecnicoResponsable, filtro.Value?.ToString())
                            ).ToList();
                            break;
                        case "nombre_gama":
                            listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                !string.IsNullOrWhiteSpace(otDAO.NombreGama) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.NombreGama, filtro.Value?.ToString())
                            ).ToList();
                            break;
                        // The key is compared literally, so callers must send exactly this
                        // spelling.
                        case "perioricidad_gama":
                            listaOtDAOs = listaOtDAOs.Where(otDAO =>
                                !string.IsNullOrWhiteSpace(otDAO.Periodicidad) &&
                                UtilidadesPersistencia.CompararCadenas(otDAO.Periodicidad, filtro.Value?.ToString())
                            ).ToList();
                            break;
                        case "nombre_familia":
                            // Family matching is wider than the other related filters: the order's
                            // own recursive family name is tested first, and only if that fails
                            // are its operations (preventive) or objects (other categories)
                            // searched.
                            listaOtDAOsFiltrada = new List<OTDAO>();
                            string? valorFiltroFamilia = filtro.Value?.ToString();
                            foreach (OTDAO otDAO in listaOtDAOs)
                            {
                                SolicitudTipo? solicitudTipo = otDAO.IdSolicitudTipo == null ? null : baseDatosSolicitudTipo.Obtener((long)otDAO.IdSolicitudTipo);
                                if (solicitudTipo != null)
                                    if (Categoria.Preventivo.Id.Equals(solicitudTipo.IdCategoriaSolicitudOT))
                                    {
                                        // The order is skipped only when neither its own family
                                        // name nor any operation's object family matches.
                                        if (
                                            !UtilidadesPersistencia.CompararCadenas(otDAO.NombreRecursivoFamilia, filtro.Value?.ToString()) &&
                                            !baseDatosOTOperacion.ObtenerOperacionesDAO(otDAO.Id).Any(operacionDAO =>
                                                UtilidadesPersistencia.CompararCadenas(operacionDAO.NombreRecursivoFamiliaObjeto, valorFiltroFamilia))
                                        )
                                        {
                                            continue;
                                        }
                                        listaOtDAOsFiltrada.Add(otDAO);
                                    }
                                    else
                                    {
                                        // Same rule for non-preventive orders, searching the
                                        // order's objects instead of its operations.
                                        if (
                                            !UtilidadesPersistencia.CompararCadenas(otDAO.NombreRecursivoFamilia, filtro.Value?.ToString()) &&
                                            !baseDatosOTObjeto.ObtenerObjetosDAO(otDAO.Id).Any(objetoDAO => UtilidadesPersistencia.CompararCadenas(objetoDAO.NombreRecursivoFamilia, valorFiltroFamilia))
                                        )
                                        {
                                            continue;
                                        }
                                        listaOtDAOsFiltrada.Add(otDAO);
                                    }
                            }
                            listaOtDAOs = listaOtDAOsFiltrada;
                            break;
                        case "nombre_dependencia_funcional":
                            // Unlike the family filter, the order's own row is not consulted here:
                            // a preventive order needs a matching operation and any other order a
                            // matching object.
                            listaOtDAOsFiltrada = new List<OTDAO>();
                            string? valorFiltroClasificacionFuncional = filtro.Value?.ToString();
                            foreach (OTDAO otDAO in listaOtDAOs)
                            {
                                SolicitudTipo? solicitudTipo = otDAO.IdSolicitudTipo == null ? null : baseDatosSolicitudTipo.Obtener((long)otDAO.IdSolicitudTipo);
                                if (solicitudTipo != null)
                                    if (Categoria.Preventivo.Id.Equals(solicitudTipo.IdCategoriaSolicitudOT))
                                    {
                                        if (baseDatosOTOperacion.ObtenerOperacionesDAO(otDAO.Id).Any(operacionDAO =>
                                            UtilidadesPersistencia.CompararCadenas(operacionDAO.NombreRecursivoDependenciaFuncional, valorFiltroClasificacionFuncional)
                                        ))
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                                    else
                                    {
                                        if (baseDatosOTObjeto.ObtenerObjetosDAO(otDAO.Id).Any(objetoDAO =>
                                            UtilidadesPersistencia.CompararCadenas(objetoDAO.NombreRecursivoDependenciaFuncional, valorFiltroClasificacionFuncional)
                                        ))
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                            }
                            listaOtDAOs = listaOtDAOsFiltrada;
                            break;
                        // Follows the same pattern as the functional dependency filter, comparing
                        // catalogue names of operations or objects.
                        case "nombre_catalogo":
                            listaOtDAOsFiltrada = new List<OTDAO>();
                            string? valorFiltroCatalogo = filtro.Value?.ToString();
                            foreach (OTDAO otDAO in listaOtDAOs)
                            {
                                SolicitudTipo? solicitudTipo = otDAO.IdSolicitudTipo == null ? null : baseDatosSolicitudTipo.Obtener((long)otDAO.IdSolicitudTipo);
                                if (solicitudTipo != null)
                                    if (Categoria.Preventivo.Id.Equals(solicitudTipo.IdCategoriaSolicitudOT))
                                    {
                                        if (baseDatosOTOperacion.ObtenerOperacionesDAO(otDAO.Id).Any(operacionDAO =>
                                            UtilidadesPersistencia.CompararCadenas(operacionDAO.NombreCatalogo, valorFiltroCatalogo)
                                        ))
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                                    else
                                    {
                                        if (baseDatosOTObjeto.ObtenerObjetosDAO(otDAO.Id).Any(objetoDAO =>
                                            UtilidadesPersistencia.CompararCadenas(objetoDAO.NombreCatalogo, valorFiltroCatalogo)
                                        ))
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                            }
                            listaOtDAOs = listaOtDAOsFiltrada;
                            break;
                        case "referencia_nombre_objeto":
                            // When id_objeto is present the SQL stage already matched the object
                            // by id in both ot_objeto and ot_operacion, so the text filter is
                            // skipped.
                            if (filtros.ContainsKey("id_objeto"))
                                continue;
                            listaOtDAOsFiltrada = new List<OTDAO>();
                            string? valorFiltroObjeto = filtro.Value?.ToString();
                            foreach (OTDAO otDAO in listaOtDAOs)
                            {
                                SolicitudTipo? solicitudTipo = otDAO.IdSolicitudTipo == null ? null : baseDatosSolicitudTipo.Obtener((long)otDAO.IdSolicitudTipo);
                                if (solicitudTipo != null)
                                    if (Categoria.Preventivo.Id.Equals(solicitudTipo.IdCategoriaSolicitudOT))
                                    {
                                        // Either the reference or the name of any operation's
                                        // object may match.
                                        if (
                                            baseDatosOTOperacion.ObtenerOperacionesDAO(otDAO.Id).Any(operacionDAO =>
                                                UtilidadesPersistencia.CompararCadenas(operacionDAO.ReferenciaObjeto, valorFiltroObjeto) ||
                                                UtilidadesPersistencia.CompararCadenas(operacionDAO.NombreObjeto, valorFiltroObjeto)
                                            )
                                        )
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                                    else
                                    {
                                        // For other categories the order's objects are searched,
                                        // again on name or reference.
                                        if (
                                            baseDatosOTObjeto.ObtenerObjetosDAO(otDAO.Id).Any(objetoDAO =>
                                                UtilidadesPersistencia.CompararCadenas(objetoDAO.NombreObjeto, valorFiltroObjeto) ||
                                                UtilidadesPersistencia.CompararCadenas(objetoDAO.ReferenciaObjeto, valorFiltroObjeto)
                                            )
                                        )
                                        {
                                            listaOtDAOsFiltrada.Add(otDAO);
                                        }
                                    }
                            }
                            listaOtDAOs = listaOtDAOsFiltrada;
                            break;
                        // Keys handled only by the SQL stage, such as estado_ot or
                        // fecha_prevista_desde, land here and leave the list as it is.
                        default:
                            break;
                    }
                }
            }
            return listaOtDAOs;
        }

        /// <summary>
        /// Builds the SQL part of ObtenerAsync: each recognised key adds one condition and the
        /// conditions are joined with AND. Keys handled only in memory have no case here and are
        /// ignored; there is no default branch.
        /// </summary>
        private string? FiltrosObtenerOTs(Dictionary<string, object>? filtros)
        {
            string? query = null;
            if (filtros != null && filtros.Count > 0)
            {
                List<string> listaCondiciones = new List<string>();
                foreach (var filtro in filtros)
                {
                    switch (filtro.Key)
                    {
                        case "categoria_solicitud":
                            // The order passes when its request type belongs to the given
                            // category. ValorEntero parses the value to a long first, so only
                            // digits reach the SQL, and a non-numeric value throws
                            // FormatException.
                            listaCondiciones.Add("EXISTS (SELECT 1 FROM solicitud_tipo st WHERE ot.id_solcitud_tipo = st.id AND st.id_cateogria_solicitud_ot = " + ValorEntero(filtro.Value) + ")");
                            break;
                        case "id_ot":
                            // This is a substring match on the id, not an equality: after
                            // trimming, "12" matches 12, 112 and 1203. Single quotes are doubled
                            // so the value stays inside the string literal.
                            listaCondiciones.Add("ot.id LIKE '%" + filtro.Value.ToString().Trim().Replace("'", "''") + "%'");
                            break;
                        case "id_ots":
                            // Accepts a comma-separated list, e.g. "3, 5,,7" becomes "ot.id IN
                            // (3,5,7)".
                            listaCondiciones.Add("ot.id IN (" + ListaValoresEnteros(filtro.Value) + ")");
                            break;
                        case "tipo_ot":
                            listaCondiciones.Add("ot.id_solcitud_tipo = " + ValorEntero(filtro.Value));
                            break;
                        case "estado_ot":
                            // State also accepts a list, so several states can be requested at
                            // once.
                            listaCondiciones.Add("ot.id_estado_ot IN (" + ListaValoresEnteros(filtro.Value) + ")");
                            break;
                        case "prioridad":
                            listaCondiciones.Add("ot.id_prioridad = " + ValorEntero(filtro.Value));
                            break;
                        case "id_espacio_zona":
                            listaCondiciones.Add("ot.id_espacio = " + ValorEntero(filtro.Value));
                            break;
                        case "id_zona":
                            // Matches either the order's own zone or any of its operations' zones;
                            // for 7 the result is "(ot.id_zona = 7 OR EXISTS(SELECT 1 FROM
                            // ot_operacion otp WHERE otp.id_ot = ot.id AND otp.id_zona = 7))". The
                            // outer parentheses keep the OR from mixing with the surrounding ANDs.
                            StringBuilder sbConditionZona = new StringBuilder();
                            StringBuilder sbOtOperacion = new StringBuilder();
                            StringBuilder sbOrZona = new StringBuilder();
                            sbConditionZona.Append("ot.id_zona = " + ValorEntero(filtro.Value));
                            sbOtOperacion.Append("SELECT 1 FROM ot_operacion otp");
                            sbOtOperacion.Append(" WHERE otp.id_ot = ot.id");
                            sbOtOperacion.Append(" AND otp.id_zona = " + ValorEntero(filtro.Value));
                            sbOrZona.Append("(" + sbConditionZona.ToString());
                            sbOrZona.Append(" OR EXISTS(" + sbOtOperacion.ToString() + "))");
                            listaCondiciones.Add(sbOrZona.ToString());
                            break;
                        case "fecha_prevista_desde":
                            // The planned start date is compared, falling back to the creation
                            // date when it is NULL. The value must be a boxed DateTime; any other
                            // type makes the cast throw InvalidCastException.
                            listaCondiciones.Add("COALESCE(ot.fecha_inicio_prevista, ot.fecha_creacion) >= " + UtilidadesPersistencia.DateTimeQuery((DateTime)filtro.Value));
                            break;
                        case "fecha_prevista_hasta":
                            // Combined with fecha_prevista_desde this gives an inclusive range on
                            // the same COALESCE expression.
                            listaCondiciones.Add("COALESCE(ot.fecha_inicio_prevista, ot.fecha_creacion) <= " + UtilidadesPersistencia.DateTimeQuery((DateTime)filtro.Value));
                            break;
                        case "id_objeto":
                            // An order matches when the object is linked directly through
                            // ot_objeto or through one of its operations in ot_operacion.
                            StringBuilder sbExistObjeto = new StringBuilder();
                            StringBuilder sbExistObjetoOtOperacion = new StringBuilder();
                            StringBuilder sbOrObjeto = new StringBuilder();
                            sbExistObjeto.Append("SELECT 1 FROM ot_objeto objeto");
                            sbExistObjeto.Append(" WHERE objeto.id_ot = ot.id");
                            sbExistObjeto.Append(" AND objeto.id_objeto = " + ValorEntero(filtro.Value));
                            sbExistObjetoOtOperacion.Append("SELECT 1 FROM ot_operacion otp");
                            sbExistObjetoOtOperacion.Append(" WHERE otp.id_ot = ot.id");
                            sbExistObjetoOtOperacion.Append(" AND otp.id_objeto = " + ValorEntero(filtro.Value));
                            sbOrObjeto.Append("(EXISTS (" + sbExistObjeto.ToString() + ")");
                            sbOrObjeto.Append(" OR EXISTS(" + sbExistObjetoOtOperacion.ToString() + "))");
                            listaCondiciones.Add(sbOrObjeto.ToString());
                            break;
                        case "rutinaria":
                            // The three flag filters need a boxed bool; another type makes the
                            // cast throw.
                            listaCondiciones.Add("ot.rutinaria = " + UtilidadesPersistencia.BoolQuery((bool)filtro.Value));
                            break;
                        case "error_sinc":
                            listaCondiciones.Add("ot.error_sinc = " + UtilidadesPersistencia.BoolQuery((bool)filtro.Value));
                            break;
                        case "pendiente_sinc":
                            listaCondiciones.Add("ot.pendiente_sinc = " + UtilidadesPersistencia.BoolQuery((bool)filtro.Value));
                            break;
                    }
                }
                // With two conditions A and B the result is "A AND B"; with none it is an empty
                // string, which the caller treats as no WHERE clause.
                query = string.Join(" AND ", listaCondiciones);
            }

            return query;
        }

        /// <summary>
        /// Normalises an integer value to invariant-culture text: " 42 " gives "42", "4.2" throws
        /// FormatException and a value beyond the long range throws OverflowException. The
        /// null-forgiving operator has no runtime effect, so a null value still throws on ToString.
        /// </summary>
        private static string ValorEntero(object valor)
        {
            return long.Parse(valor.ToString()!.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits on commas, drops empty entries, trims each part and reparses it as a long, so one
        /// bad entry throws and no list is returned.
        /// </summary>
        private static string ListaValoresEnteros(object valor)
        {
            return string.Join(",", valor.ToString()!
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(v => long.Parse(v, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Maps each local row's server id to its Timestamp; ToDictionary throws if two rows share
        /// an id or an id is null.
        /// </summary>
        public async Task<Dictionary<long?, DateTime?>> ObtenerListaIdentificadoresYUltimaFechaSyncOTsAsync()
        {
            return (await GetAllAsync<OTDAO>()).ToDictionary(dao => dao.Id, dao => dao.Timestamp);
        }

        /// <summary>
        /// Writes the order and all its child collections as one transaction. Each collection
        /// follows the same two steps: save every item, then delete this order's stored items whose
        /// ids are not in the current list, so the database ends up mirroring the in-memory order.
        /// </summary>
        public void Guardar(OT ot)
        {
            DataBase.Conexion.BeginTransaction();
            try
            {
                OTDAO dao = OTDAO.Parse(ot);
                InsertOrUpdate(dao);
                // Copies the DAO's IdApp back so the caller's model points at the stored row.
                ot.IdApp = dao.IdApp;

                BaseDatosOTTarea baseDatosOTTarea = new BaseDatosOTTarea();
                BaseDatosOTObjeto baseDatosObjeto = new BaseDatosOTObjeto();
                BaseDatosOTTraza baseDatosOTTraza = new BaseDatosOTTraza();
                BaseDatosOTOperacion baseDatosOTOperacion = new BaseDatosOTOperacion();
                BaseDatosOTRegistrosHorasTecnicos baseDatosOTRegistrosHorasTecnicos = new BaseDatosOTRegistrosHorasTecnicos();
                BaseDatosDocumento baseDatosDocumento = new BaseDatosDocumento();
                BaseDatosOTMaterial baseDatosOTMaterial = new BaseDatosOTMaterial();
                BaseDatosAtributoLibre baseDatosAtributoLibre = new BaseDatosAtributoLibre();

                // The keep-list for each collection is read after its items are saved, so it
                // reflects ids as they stand after each save.
                ot.Documentos.ForEach(documento => GuardarDocumentoDeOT(documento, ot));
                List<long> listaIdsAppNotIn = ot.Documentos?.Where(d => d.IdApp != null)?.Select(d => d.IdApp.Value).ToList() ?? new List<long>();
                // Links whose document app id is absent from the keep-list are removed, along with
                // unshared document rows and their files.
                EliminarDocumentosDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.DocumentosGama.ForEach(documento => GuardarDocumentoGamaDeOT(documento, ot));
                listaIdsAppNotIn = ot.DocumentosGama?.Where(dg => dg.IdApp != null)?.Select(dg => dg.IdApp.Value).ToList() ?? new List<long>();
                EliminarDocumentosGamaDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.OTTareas.ForEach(otTarea => baseDatosOTTarea.Guardar(otTarea));
                listaIdsAppNotIn = ot.OTTareas?.Where(t => t.IdApp != null)?.Select(t => t.IdApp.Value)?.ToList() ?? new List<long>();
                baseDatosOTTarea.EliminarDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.OTObjetos.ForEach(objeto => baseDatosObjeto.Guardar(ot, objeto));
                // Objects are kept by Id rather than IdApp, so the keep-list here holds object
                // ids.
                listaIdsAppNotIn = ot.OTObjetos?.Where(o => o.Id != null)?.Select(o => Convert.ToInt64(o.Id))?.ToList() ?? new List<long>();
                baseDatosObjeto.EliminarDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.OTTrazas.ForEach(otTraza => baseDatosOTTraza.Guardar(otTraza));
                listaIdsAppNotIn = ot.OTTrazas?.Where(t => t.IdApp != null)?.Select(t => (long)t.IdApp)?.ToList() ?? new List<long>();
                baseDatosOTTraza.EliminarDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.OTOperaciones.ForEach(otOperacion => baseDatosOTOperacion.Guardar(otOperacion));
                // Operations are kept by IdOperacion, not by an app id.
                listaIdsAppNotIn = ot.OTOperaciones?.Where(o => o.IdOperacion != null)?.Select(o => Convert.ToInt64(o.IdOperacion))?.ToList() ?? new List<long>();
                baseDatosOTOperacion.EliminarDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.OTRegistrosHorasTecnicos.ForEach(otRegistroHorasTecnico => baseDatosOTRegistrosHorasTecnicos.Guardar(otRegistroHorasTecnico));
                listaIdsAppNotIn = ot.OTRegistrosHorasTecnicos?.Where(rht => rht.IdApp != null)?.Select(rht => (long)rht.IdApp)?.ToList() ?? new List<long>();
                baseDatosOTRegistrosHorasTecnicos.EliminarDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.OTMateriales.ForEach(otMaterial => baseDatosOTMaterial.Guardar(otMaterial));
                listaIdsAppNotIn = ot.OTMateriales?.Where(om => om.IdApp != null)?.Select(om => (long)om.IdApp)?.ToList() ?? new List<long>();
                baseDatosOTMaterial.EliminarDeOT((long)ot.Id, listaIdsAppNotIn);

                ot.AtributosLibres.ForEach(atributoLibre => { baseDatosAtributoLibre.Guardar(atributoLibre); });
                listaIdsAppNotIn = ot.AtributosLibres?.Where(al => al.IdApp != null)?.Select(al => (long)al.IdApp)?.ToList() ?? new List<long>();
                baseDatosAtributoLibre.EliminarDeOT((long)ot.Id, listaIdsAppNotIn);

                // Everything above becomes visible together; any exception before this point leads
                // to the rollback below.
                DataBase.Conexion.Commit();
            }
            catch (Exception ex)
            {
                // The exception is rethrown with throw, which keeps its original stack trace for
                // the caller.
                Console.WriteLine(ex.StackTrace);
                DataBase.Conexion.Rollback();
                throw;
            }
        }

        /// <summary>
        /// The sync date is stored as DateTime.Ticks, e.g. midnight on 1 January of year 1 is 0, so
        /// the timestamp column holds an integer count of 100-nanosecond intervals.
        /// </summary>
        public async Task ActualizarFechaSincronizacionAsync(long idOT, DateTime fechaSincronizacion)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("UPDATE ot");
            sbQuery.Append(" SET timestamp = " + fechaSincronizacion.Ticks);
            sbQuery.Append(" WHERE id = " + idOT);
            await EjecutarQueryAsync(sbQuery.ToString());
        }

        /// <summary>
        /// Updates only the pending-sync flag of one order and leaves the other columns alone.
        /// </summary>
        public async Task ActualizarPendienteSincAsync(long idOT, bool pendienteSinc)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("UPDATE ot");
            sbQuery.Append(" SET pendiente_sinc = " + UtilidadesPersistencia.BoolQuery(pendienteSinc));
            sbQuery.Append(" WHERE id = " + idOT);
            await EjecutarQueryAsync(sbQuery.ToString());
        }

        /// <summary>
        /// Sets or clears the session lock id; the nullable value is formatted by LongQuery.
        /// </summary>
        public async Task ActualizarIdAppSesionBloqAsync(long idOT, long? idAppSesion)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("UPDATE ot");
            sbQuery.Append(" SET id_app_sesion_bloq = " + UtilidadesPersistencia.LongQuery(idAppSesion));
            sbQuery.Append(" WHERE id = " + idOT);
            await EjecutarQueryAsync(sbQuery.ToString());
        }

        /// <summary>
        /// Sets the error flag and its message in one statement so they are updated together.
        /// </summary>
        public async Task ActualizarErrorSincAsync(long idOT, bool errorSinc, string? mensaje)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("UPDATE ot");
            sbQuery.Append(" SET error_sinc = " + UtilidadesPersistencia.BoolQuery(errorSinc));
            sbQuery.Append(", mensaje_error_sinc = " + UtilidadesPersistencia.StringQuery(mensaje));
            sbQuery.Append(" WHERE id = " + idOT);
            await EjecutarQueryAsync(sbQuery.ToString());
        }

        /// <summary>
        /// Translates a server id into the local id_app of the same row.
        /// </summary>
        public long? ObtenerIdApp(long? id)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT id_app");
            sbQuery.Append(" FROM ot");
            sbQuery.Append(" WHERE id = " + UtilidadesPersistencia.LongQuery(id));
            return EjecutarQueryEscalar<long?>(sbQuery.ToString());
        }

        /// <summary>
        /// Deletes the order and its dependent rows in one transaction. The IdApp check happens
        /// before the transaction opens, so an order without one throws PersistenciaException
        /// without touching the database.
        /// </summary>
        public void Eliminar(OT ot)
        {
            BaseDatosOTTarea baseDatosOTTarea = new BaseDatosOTTarea();
            BaseDatosOTObjeto baseDatosOTObjeto = new BaseDatosOTObjeto();
            BaseDatosOTTraza baseDatosOTTraza = new BaseDatosOTTraza();
            BaseDatosOTOperacion baseDatosOTOperacion = new BaseDatosOTOperacion();
            BaseDatosOTRegistrosHorasTecnicos baseDatosOTRegistrosHorasTecnicos = new BaseDatosOTRegistrosHorasTecnicos();
            BaseDatosAtributoLibre baseDatosAtributoLibre = new BaseDatosAtributoLibre();
            OTDAO ordenTrabajoDAO = OTDAO.Parse(ot);
            if (ordenTrabajoDAO.IdApp == null)
            {
                throw new PersistenciaException("El objeto no tiene un idApp informado.");
            }
            DataBase.Conexion.BeginTransaction();
            try
            {
                // Called without a keep-list, so every document link of this order is removed,
                // along with documents no other order uses.
                EliminarDocumentosDeOT((long)ot.Id);
                EliminarDocumentosGamaDeOT((long)ot.Id);
                baseDatosOTTarea.EliminarDeOT((long)ot.Id);
                baseDatosOTObjeto.EliminarDeOT((long)ot.Id);
                baseDatosOTTraza.EliminarDeOT((long)ot.Id);
                baseDatosOTOperacion.EliminarDeOT((long)ot.Id);
                baseDatosOTRegistrosHorasTecnicos.EliminarDeOT((long)ot.Id);
                baseDatosAtributoLibre.EliminarDeOT((long)ot.Id);
                // The order row goes last, after everything that refers to its id.
                Delete(ordenTrabajoDAO);

                // Clears the local id so the model no longer refers to the deleted row.
                ot.IdApp = null;
                // Document files shared with another order survive the deletion and keep their
                // Path; paths to files that were removed are cleared so the model does not point
                // at missing files.
                ot.Documentos?.ForEach(documento =>
                {
                    if (!string.IsNullOrWhiteSpace(documento.Path) &&
                        !File.Exists(documento.Path))
                    {
                        documento.Path = null;
                    }
                });
                ot.DocumentosGama?.ForEach(documento =>
                {
                    if (!string.IsNullOrWhiteSpace(documento.Path) &&
                        !File.Exists(documento.Path))
                    {
                        documento.Path = null;
                    }
                });

                DataBase.Conexion.Commit();
            }
            catch (Exception ex)
            {
                // Undoes all deletions above if any step fails, then rethrows.
                DataBase.Conexion.Rollback();
                throw ex;
            }
        }

        /// <summary>
        /// SELECT EXISTS yields 0 or 1, read as bool, without loading the row.
        /// </summary>
        public async Task<bool> ExisteAsync(long idOT)
        {
            string query = "SELECT EXISTS(" +
                "SELECT 1 FROM ot WHERE id = " + idOT + ")";
            return await EjecutarQueryEscalarAsync<bool>(query);
        }

        public async Task<bool> ExistenOTsPendientesDeSincronizarAsync()
        {
            // True when at least one order still has pending_sinc set, across the whole table.
            string query = "SELECT EXISTS(" +
                "SELECT 1 FROM ot WHERE pendiente_sinc = 1)";
            return await EjecutarQueryEscalarAsync<bool>(query);
        }

        /// <summary>
        /// True only when the order exists and has its error flag set.
        /// </summary>
        public async Task<bool> ExisteErrorSincAsync(long idOT)
        {
            string query = "SELECT EXISTS(" +
                "SELECT 1 " +
                "FROM ot " +
                "WHERE error_sinc = 1" +
                " AND id = " + idOT +
                ")";
            return await EjecutarQueryEscalarAsync<bool>(query);
        }

        /// <summary>
        /// A document counts as linked when the link row matches it by server id or by local app
        /// id, so links that carry only one of the two are still found. A document matching both
        /// conditions is listed once, since the rows come from a single SELECT on documento.
        /// </summary>
        public List<Documento> ObtenerDocumentosDeOT(long idOT)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM documento");
            sbQuery.Append(" WHERE id IN (SELECT documento.id_documento FROM ot_documento documento WHERE documento.id_ot = " + UtilidadesPersistencia.LongQuery(idOT) + ")");
            sbQuery.Append(" OR id_app IN (SELECT documento2.id_app_documento FROM ot_documento documento2 WHERE documento2.id_ot = " + UtilidadesPersistencia.LongQuery(idOT) + ")");
            return FindByQueryList<DocumentoDAO>(sbQuery.ToString()).Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Saves the document first so that its app id is available for the link row, which stores
        /// both the server id and the app id.
        /// </summary>
        public void GuardarDocumentoDeOT(Documento documento, OT ot)
        {
            BaseDatosDocumento baseDatosDocumento = new BaseDatosDocumento();
            var documentoDAO = baseDatosDocumento.Guardar(documento);
            OTDocumentoDAO dao = new OTDocumentoDAO((long)ot.Id, documento.Id, documentoDAO.IdApp);
            InsertOrUpdate(dao);
        }

        /// <summary>
        /// Three steps: collect the app ids of this order's links that are not kept, delete the
        /// documents among them that no other order links, then delete the links themselves. With
        /// no keep-list every link of this order is collected; with links 10, 11, 12 and a
        /// keep-list of [10], the ids 11 and 12 are processed.
        /// </summary>
        public void EliminarDocumentosDeOT(long idOT, List<long>? listaIdsAppNotIn = null)
        {
            string sNotIn = listaIdsAppNotIn != null ? string.Join(",", listaIdsAppNotIn) : "";
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT otDocumento.id_app_documento FROM ot_documento otDocumento ");
            sbQuery.Append(" WHERE otDocumento.id_ot = " + UtilidadesPersistencia.LongQuery(idOT));
            if (!string.IsNullOrWhiteSpace(sNotIn))
            {
                // Links with no app id are always collected too, since NOT IN alone would not
                // match a NULL.
                sbQuery.Append(" AND (otDocumento.id_app_documento IS NULL ");
                sbQuery.Append(" OR otDocumento.id_app_documento NOT IN (" + sNotIn + "))");
            }

            List<long?>? listaIdsAppEliminar = EjecutarQueryEscalarLista<long?>(sbQuery.ToString());

            // Nothing is deleted when no link qualifies.
            if (listaIdsAppEliminar != null && listaIdsAppEliminar.Count() > 0)
            {
                // NULL entries are dropped from the IN list; the corresponding link rows are still
                // removed by the IS NULL condition in the final DELETE.
                string sIn = listaIdsAppEliminar != null ? string.Join(",", listaIdsAppEliminar.Where(idApp => idApp != null)) : "";
                sbQuery = new StringBuilder();
                sbQuery.Append("SELECT * FROM documento documento ");
                sbQuery.Append(" WHERE ");
                // A document linked by id to another order, as a plain document or a routine
                // document, is left in place.
                sbQuery.Append(" NOT EXISTS (SELECT 1 FROM ot_documento od WHERE od.id_documento = documento.id AND od.id_ot <> " + UtilidadesPersistencia.LongQuery(idOT) + ")");
                sbQuery.Append(" AND ");
                sbQuery.Append(" NOT EXISTS (SELECT 1 FROM ot_documento_gama odg WHERE odg.id_documento = documento.id AND odg.id_ot <> " + UtilidadesPersistencia.LongQuery(idOT) + ")");
                sbQuery.Append(" AND ");
                sbQuery.Append(" documento.id_app IN (" + sIn + ") ");

                List<DocumentoDAO> listaDocumentoDAOs = FindByQueryList<DocumentoDAO>(sbQuery.ToString());
                foreach (DocumentoDAO documentoDAO in listaDocumentoDAOs)
                {
                    // The file on disk is removed before the row, and only when it still exists,
                    // so a missing file does not stop the row deletion.
                    if (!string.IsNullOrWhiteSpace(documentoDAO.Path) && File.Exists(documentoDAO.Path))
                        File.Delete(documentoDAO.Path);
                    Delete(documentoDAO);
                }
                // Only this order's links are removed. Another order's link to the same app id
                // stays, as does the shared document row.
                sbQuery = new StringBuilder();
                sbQuery.Append("DELETE FROM ot_documento");
                sbQuery.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));
                sbQuery.Append(" AND (id_app_documento IS NULL OR id_app_documento IN (" + sIn + ")) ");
                EjecutarQuery(sbQuery.ToString());
            }
        }

        /// <summary>
        /// Same lookup as ObtenerDocumentosDeOT, against the routine document link table
        /// ot_documento_gama.
        /// </summary>
        public List<Documento> ObtenerDocumentosGamaDeOT(long idOT)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT * FROM documento");
            sbQuery.Append(" WHERE id IN (SELECT id_documento FROM ot_documento_gama WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT) + ")");
            sbQuery.Append(" OR id_app IN (SELECT id_app_documento FROM ot_documento_gama WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT) + ")");
            return FindByQueryList<DocumentoDAO>(sbQuery.ToString()).Select(dao => dao.ToObject()).ToList();
        }

        /// <summary>
        /// Mirrors GuardarDocumentoDeOT, writing the link into ot_documento_gama instead.
        /// </summary>
        public void GuardarDocumentoGamaDeOT(Documento documento, OT ot)
        {
            BaseDatosDocumento baseDatosDocumento = new BaseDatosDocumento();
            var documentoDAO = baseDatosDocumento.Guardar(documento);
            OTDocumentoGamaDAO dao = new OTDocumentoGamaDAO((long)ot.Id, documento.Id, documentoDAO.IdApp);
            InsertOrUpdate(dao);
        }

        /// <summary>
        /// Same three-step removal as EliminarDocumentosDeOT, but selecting links from
        /// ot_documento_gama; the sharing check still looks at both link tables, so a document used
        /// by another order in either table is kept.
        /// </summary>
        public void EliminarDocumentosGamaDeOT(long idOT, List<long>? listaIdsAppNotIn = null)
        {
            string sNotIn = listaIdsAppNotIn != null ? string.Join(",", listaIdsAppNotIn) : "";
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT otDocumentoGama.id_app_documento FROM ot_documento_gama otDocumentoGama ");
            sbQuery.Append(" WHERE otDocumentoGama.id_ot = " + UtilidadesPersistencia.LongQuery(idOT));
            if (!string.IsNullOrWhiteSpace(sNotIn))
            {
                sbQuery.Append(" AND (otDocumentoGama.id_app_documento IS NULL ");
                sbQuery.Append(" OR otDocumentoGama.id_app_documento NOT IN (" + sNotIn + "))");
            }

            List<long?>? listaIdsAppEliminar = EjecutarQueryEscalarLista<long?>(sbQuery.ToString());
            if (listaIdsAppEliminar != null && listaIdsAppEliminar.Count() > 0)
            {
                string sIn = listaIdsAppEliminar != null ? string.Join(",", listaIdsAppEliminar.Where(idApp => idApp != null)) : "";
                sbQuery = new StringBuilder();
                sbQuery.Append("SELECT * FROM documento documento ");
                sbQuery.Append(" WHERE ");
                sbQuery.Append(" NOT EXISTS (SELECT 1 FROM ot_documento od WHERE od.id_documento = documento.id AND od.id_ot <> " + UtilidadesPersistencia.LongQuery(idOT) + ")");
                sbQuery.Append(" AND ");
                sbQuery.Append(" NOT EXISTS (SELECT 1 FROM ot_documento_gama odg WHERE odg.id_documento = documento.id AND odg.id_ot <> " + UtilidadesPersistencia.LongQuery(idOT) + ")");
                sbQuery.Append(" AND ");
                sbQuery.Append(" documento.id_app IN (" + sIn + ") ");

                List<DocumentoDAO> listaDocumentoDAOs = FindByQueryList<DocumentoDAO>(sbQuery.ToString());
                foreach (DocumentoDAO documentoDAO in listaDocumentoDAOs)
                {
                    if (!string.IsNullOrWhiteSpace(documentoDAO.Path) && File.Exists(documentoDAO.Path))
                        File.Delete(documentoDAO.Path);
                    Delete(documentoDAO);
                }

                // As with ot_documento, only this order's links are removed.
                sbQuery = new StringBuilder();
                sbQuery.Append("DELETE FROM ot_documento_gama");
                sbQuery.Append(" WHERE id_ot = " + UtilidadesPersistencia.LongQuery(idOT));
                sbQuery.Append(" AND (id_app_documento IS NULL OR id_app_documento IN (" + sIn + ")) ");
                EjecutarQuery(sbQuery.ToString());
            }
        }

        /// <summary>
        /// Returns ids of orders with id_estado_ot equal to 2, optionally excluding or restricting
        /// to given ids. A null include list means no restriction, while an empty one returns an
        /// empty list at once, since nothing could match; e.g. include [4, 9] and exclude [9]
        /// yields at most 4.
        /// </summary>
        public async Task<List<long>> ObtenerIdsOTsEnEjecucion(List<long>? listaIdsNotIn = null, List<long>? listaIdsIn = null)
        {
            if (listaIdsIn != null && listaIdsIn.Count() < 1)
            {
                return new List<long>();
            }
            string query = "SELECT ot.id FROM ot ot WHERE " +
                "ot.id_estado_ot = 2";
            if (listaIdsNotIn != null && listaIdsNotIn.Count > 0)
            {
                query += " AND ot.id NOT IN (" + string.Join(", ", listaIdsNotIn.ToArray()) + ")";
            }
            if (listaIdsIn != null && listaIdsIn.Count > 0)
            {
                query += " AND ot.id IN (" + string.Join(", ", listaIdsIn.ToArray()) + ")";
            }
            return await EjecutarQueryEscalarListaAsync<long>(query);
        }

        /// <summary>
        /// Returns those of the given server ids that have a row in the local ot table.
        /// </summary>
        public async Task<List<long>> ObtenerIdsOTsExistenLocal(List<long> listaIds)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT ot.id");
            sbQuery.Append(" FROM ot");
            sbQuery.Append(" WHERE ot.id IN (" + string.Join(", ", listaIds.ToArray()) + ")");
            return await EjecutarQueryEscalarListaAsync<long>(sbQuery.ToString());
        }

        /// <summary>
        /// Reads one order's pending-sync flag as a bool.
        /// </summary>
        public async Task<bool> EsPendienteSinc(long? idOT)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT ot.pendiente_sinc");
            sbQuery.Append(" FROM ot");
            sbQuery.Append(" WHERE ot.id = " + idOT);
            return await EjecutarQueryEscalarAsync<bool>(sbQuery.ToString());
        }

        /// <summary>
        /// Reads one order's sync error flag.
        /// </summary>
        public async Task<bool> TieneErrorSinc(long? idOT)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT ot.error_sinc");
            sbQuery.Append(" FROM ot");
            sbQuery.Append(" WHERE ot.id = " + idOT);
            return await EjecutarQueryEscalarAsync<bool>(sbQuery.ToString());
        }

        /// <summary>
        /// Reads the stored sync error message, which may be NULL.
        /// </summary>
        public async Task<string?> ObtenerMensajeErrorSinc(long? idOT)
        {
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT ot.mensaje_error_sinc");
            sbQuery.Append(" FROM ot");
            sbQuery.Append(" WHERE ot.id = " + idOT);
            return await EjecutarQueryEscalarAsync<string?>(sbQuery.ToString());
        }
    }
}
