// Stand-in for the company's backend: work orders (lists, assignment, locking, updates, closing) and their lists.
using System.Text.Json.Nodes;
using static Servidor.AplicacionServidor;
using static Servidor.Rutas;

namespace Servidor;

public static class RutasOt
{
    const long PENDIENTE = 1, EJECUCION = 2, FINALIZADA = 4, ANULADA = 5, CERRADA = 6;

    /// <summary>Screen filter keys that name a member under another name.</summary>
    static readonly Dictionary<string, string> Alias = new()
    {
        ["estado_ot"] = "idEstado", ["prioridad"] = "idPrioridad", ["id_espacio_zona"] = "idEspacio", ["tipo_ot"] = "idSolicitudTipo",
        ["id_ot"] = "idOt", ["id_clasificacion"] = "idDependenciaFuncional"
    };

    public static void Mapear(Rutas r)
    {
        r.Map("GET,POST", OT + "/ot/count", p => W(Filtrar(p).Count()));
        r.Map("GET,POST", OT + "/ot", p => W(p.Pagina(Ordenar(Filtrar(p), J.Objeto(p.Q("ORDENACION"))), "idOt")));
        r.Map("GET,POST", OT + "/ot/{id:long}", p => Ot(p) is JsonObject ot ? W(ot.Copia()) : W(null, -1, "La OT no existe"));
        r.Map("POST,PUT", OT + "/ot/{id:long}/asignar", Asignar);
        r.Map("POST,PUT", OT + "/ot/{id:long}/asignar/{idTecnico:long}", Asignar);
        r.Map("POST,PUT", OT + "/ot/{id:long}/desasignar", p => Modificar(p, ot =>
        {
            foreach (var k in new[] { "idTecnicoResponsable", "nombreTecnicoResponsable", "idUsuarioTecnicoResponsable", "nombreUsuarioTecnicoResponsable", "siglasUsuarioTecnicoResponsable" })
                ot.Remove(k);
            return null;
        }));
        r.Map("POST,PUT", OT + "/ot/{id:long}/bloquear", p => Modificar(p, ot =>
        {
            ot["idAppSesionBloq"] = p.Sesion!.Id;
            Console.WriteLine($"[ot] {ot.Txt("idOt")} bloqueada por la sesión {p.Sesion.Id} ({p.U.NombreUsuario})");
            return null;
        }));
        r.Map("POST,PUT", OT + "/ot/{id:long}/desbloquear", p => Modificar(p, ot =>
        {
            ot.Remove("idAppSesionBloq");
            Console.WriteLine($"[ot] {ot.Txt("idOt")} desbloqueada ({p.U.NombreUsuario})");
            return null;
        }));
        r.Map("PUT,POST", OT + "/ot/obtenerAsignacion", ObtenerAsignacion);
        r.Map("PUT", OT + "/ot", Actualizar);
        r.Map("PUT", OT + "/ot/{idTecnico:long}", Actualizar);
        r.Map("POST,PUT", OT + "/v2/ot/{id:long}/cerrar", p => Modificar(p, ot => { CambiarEstado(p, ot, CERRADA); return null; }, true));
        r.Map("GET,POST", OT + "/crearOtCorrectiva", CrearCorrectiva);

        foreach (var (ruta, lista) in new[]
        {
            (OT + "/tipoPrioridadAns", "tipoPrioridadAns"), (OT + "/solicitudTipo", "solicitudTipo"), (OT + "/otTareaRealizacion", "otTareaRealizacion"),
            (OT + "/estadoFinalizacionOt", "estadoFinalizacionOt"), (OT + "/v2/obtenerOtSubestado", "otSubestado"),
            (T + "/ginventario/material", "material"), (T + "/nucleo/dependenciaFuncional", "dependenciaFuncional")
        })
            r.Map("GET,POST", ruta, p => W(p.Pagina(Catalogo(p.Estado, lista).Where(o => J.CumpleFiltros(o, Filtros(p))))));
        foreach (var (ruta, lista) in new[] { (T + "/nucleo/v2/tiposDato", "tiposDato"), (T + "/nucleo/v2/tiposDatoSencillos", "tiposDatoSencillos"), (T + "/nucleo/v2/valoresTipoDato", "valoresTipoDato") })
            r.Map("GET,POST", ruta, p => Json(Catalogo(p.Estado, lista)));

        r.Map("GET,POST", OT + "/operario", p =>
        {
            var filtros = Filtros(p);
            var grupos = filtros?.Txt("id_usuario_grupos_tecnicos") is string idU
                ? p.Estado.Lista("operarios").Where(o => o.Txt("idUsuario") == idU).Select(o => o.Num("idGrupoTecnicos")).ToList() : null;
            return W(p.Pagina(p.Estado.Lista("operarios").Where(o => grupos == null || grupos.Contains(o.Num("idGrupoTecnicos"))), "nombreOperario", "nombreUsuario"));
        });
        r.Map("GET,POST", OT + "/objeto", p => W(p.Pagina(p.Estado.Lista("objetos").Where(o => J.CumpleFiltros(o, Filtros(p))), "nombreObjeto", "nombreIdentificadorObjeto", "referencia")));
        r.Map("GET,POST", T + "/ginventario/objeto/{id:long}", p =>
            p.Estado.Lista("objetos").FirstOrDefault(o => o.Num("idObjeto") == p.RL("id")) is JsonObject o ? Json(o) : Fallo(404, null, "El objeto no existe"));
    }

    static List<JsonObject> Catalogo(Estado e, string lista) =>
        (e.Datos["catalogosOt"]?[lista] as JsonArray)?.OfType<JsonObject>().Select(o => o.Copia()).ToList() ?? new();

    /// <summary>FILTROS with the screen keys renamed to the members they stand for.</summary>
    static JsonObject? Filtros(Peticion p)
    {
        var filtros = J.Objeto(p.Q("FILTROS"));
        if (filtros == null) return null;
        var resultado = new JsonObject();
        foreach (var (k, v) in filtros) resultado[Alias.GetValueOrDefault(k, k)] = v?.DeepClone();
        return resultado;
    }

    static JsonObject? Operario(Estado e, long idUsuario) => e.Lista("operarios").FirstOrDefault(o => o.Num("idUsuario") == idUsuario);

    /// <summary>
    /// The orders a user may see: assigned to them, or still free in one of their technician groups; then the
    /// screen filters (id_ots a comma list, asunto_observaciones text in subject or remarks, others by member).
    /// </summary>
    static IEnumerable<JsonObject> Filtrar(Peticion p)
    {
        var filtros = Filtros(p);
        long idUsuario = long.TryParse(filtros?.Txt("id_usuario"), out var l) ? l : p.U.IdUsuario;
        var grupos = p.Estado.Lista("operarios").Where(o => o.Num("idUsuario") == idUsuario).Select(o => o.Num("idGrupoTecnicos")).ToList();
        var ids = filtros?.Txt("id_ots")?.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        string? texto = filtros?.Txt("asunto_observaciones");
        return p.Estado.Ots.Where(ot =>
            (ot.Num("idUsuarioTecnicoResponsable") == idUsuario || (ot.Num("idTecnicoResponsable") == null && grupos.Contains(ot.Num("idGrupoTecnicos"))))
            && (ids == null || ids.Contains(ot.Txt("idOt")))
            && (texto == null || $"{ot.Txt("asunto")} {ot.Txt("observaciones")}".Contains(texto, StringComparison.OrdinalIgnoreCase))
            && J.CumpleFiltros(ot, filtros, "id_usuario", "id_ots", "asunto_observaciones"));
    }

    /// <summary>ORDENACION {campo: ascendente}: dates, numbers and texts each in their own order.</summary>
    static IEnumerable<JsonObject> Ordenar(IEnumerable<JsonObject> ots, JsonObject? orden)
    {
        static string Clave(JsonObject o, string campo)
        {
            string? v = o.Txt(campo.Contains('_') ? J.Camel(campo) : campo);
            if (v == null) return "";
            if (J.LeerFecha(v) is DateTime d && v.Contains('/')) return "D" + d.Ticks.ToString("D20");
            return decimal.TryParse(v, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var n)
                ? "N" + (n + 1e15m).ToString("000000000000000000.000", System.Globalization.CultureInfo.InvariantCulture) : "S" + v.ToLowerInvariant();
        }
        var lista = ots.OrderByDescending(o => o.Num("idOt")).ToList();
        if (orden == null || orden.Count == 0) return lista;
        IOrderedEnumerable<JsonObject>? ordenada = null;
        foreach (var (campo, asc) in orden)
        {
            bool ascendente = asc?.ToString().ToLowerInvariant() != "false";
            ordenada = ordenada == null
                ? (ascendente ? lista.OrderBy(o => Clave(o, campo), StringComparer.Ordinal) : lista.OrderByDescending(o => Clave(o, campo), StringComparer.Ordinal))
                : (ascendente ? ordenada.ThenBy(o => Clave(o, campo), StringComparer.Ordinal) : ordenada.ThenByDescending(o => Clave(o, campo), StringComparer.Ordinal));
        }
        return ordenada!;
    }

    static JsonObject? Ot(Peticion p) => p.Estado.Ots.FirstOrDefault(o => o.Num("idOt") == p.RL("id"));

    /// <summary>Applies a change to an order nobody else has locked, stamps it and answers the stamp (or the order).</summary>
    static IResult Modificar(Peticion p, Func<JsonObject, IResult?> cambio, bool devolverOt = false)
    {
        var ot = Ot(p);
        if (ot == null) return W(null, -1, "La OT no existe");
        if (ot.Num("idAppSesionBloq") is long bloq && bloq != p.Sesion!.Id && p.Estado.Sesiones.Any(s => s.Id == bloq && s.Abierta))
            return W(null, -1, "La OT está bloqueada por otra sesión");
        if (cambio(ot) is IResult fallo) return fallo;
        string sello = J.Fecha(DateTime.Now);
        ot["timestamp"] = sello;
        return devolverOt ? W(ot.Copia()) : W(sello);
    }

    static IResult Asignar(Peticion p)
    {
        long? idTecnico = p.RL("idTecnico") ?? Operario(p.Estado, p.U.IdUsuario)?.Num("idOperario");
        var tecnico = p.Estado.Lista("operarios").FirstOrDefault(o => o.Num("idOperario") == idTecnico);
        if (tecnico == null) return W(null, -2, "No hay ningún técnico al que asignar la OT");
        JsonObject? asignada = null;
        var resultado = Modificar(p, ot => { AsignarTecnico(ot, tecnico); asignada = ot; return null; });
        if (asignada == null) return resultado;
        Traza(p, asignada, $"Asignada a {tecnico.Txt("nombreOperario")}");
        return W(new
        {
            fechaUltimoMovimiento = asignada.Txt("timestamp"), idTecnicoResponsable = tecnico.Num("idOperario"), nombreTecnicoResponsable = tecnico.Txt("nombreOperario"),
            idUsuarioTecnicoResponsable = tecnico.Num("idUsuario"), nombreUsuarioTecnicoResponsable = tecnico.Txt("nombreUsuario"),
            siglasUsuarioTecnicoResponsable = tecnico.Txt("siglasUsuario")
        });
    }

    static void AsignarTecnico(JsonObject ot, JsonObject tecnico)
    {
        ot["idTecnicoResponsable"] = tecnico.Num("idOperario");
        ot["nombreTecnicoResponsable"] = tecnico.Txt("nombreOperario");
        ot["idUsuarioTecnicoResponsable"] = tecnico.Num("idUsuario");
        ot["nombreUsuarioTecnicoResponsable"] = tecnico.Txt("nombreUsuario");
        ot["siglasUsuarioTecnicoResponsable"] = tecnico.Txt("siglasUsuario");
        ot["idGrupoTecnicos"] = tecnico.Num("idGrupoTecnicos");
        ot["nombreGrupoTecnicos"] = tecnico.Txt("nombreGrupoTecnicos");
        J.SinNulos(ot);
    }

    static void Traza(Peticion p, JsonObject ot, string observaciones)
    {
        var trazas = ot["trazas"] as JsonArray ?? (JsonArray)(ot["trazas"] = new JsonArray());
        trazas.Add(new JsonObject
        {
            ["idTraza"] = p.Estado.NuevoId(), ["idOt"] = ot.Num("idOt"), ["idTrazaTipo"] = 1, ["idEstadoOt"] = ot.Num("idEstado"),
            ["idUsuario"] = p.U.IdUsuario, ["nombreUsuario"] = p.U.NombreUsuario, ["fechaMovimiento"] = J.Fecha(DateTime.Now),
            ["fechaEfecto"] = J.Fecha(DateTime.Now), ["observaciones"] = observaciones
        });
    }

    /// <summary>New state with its name, real dates and trace; a finished or closed order leaves its request waiting to be received.</summary>
    static void CambiarEstado(Peticion p, JsonObject ot, long estado)
    {
        if (ot.Num("idEstado") == estado) return;
        ot["idEstado"] = estado;
        ot["nombreEstado"] = p.Estado.Datos["estadosOt"]?.Txt(estado.ToString()) ?? estado.ToString();
        if (estado == EJECUCION && ot["fechaInicioReal"] == null) ot["fechaInicioReal"] = J.Fecha(DateTime.Now);
        if (estado is FINALIZADA or CERRADA && ot["fechaFinReal"] == null) ot["fechaFinReal"] = J.Fecha(DateTime.Now);
        Traza(p, ot, $"Cambio a {ot.Txt("nombreEstado")}");
        var solicitud = p.Estado.Solicitudes.FirstOrDefault(s => s.Num("idSolicitud") == ot.Num("idSolicitud"));
        if (estado is FINALIZADA or CERRADA && solicitud != null && solicitud.Num("idEstado") is not (6 or 7))
        {
            RutasSolicitudes.CambiarEstado(p.Estado, solicitud, 6);
            p.Estado.Notificar(solicitud.Num("idUsuario") ?? 0, "Solicitud atendida",
                $"Su solicitud {solicitud.Txt("idSolicitud")} está resuelta y pendiente de que la recepcione.", $"{{\"idSolicitud\":{solicitud.Txt("idSolicitud")}}}");
        }
        Console.WriteLine($"[ot] {ot.Txt("idOt")} pasa a {ot.Txt("nombreEstado")} ({p.U.NombreUsuario})");
    }

    /// <summary>Which of the user's assigned orders the device lacks, has out of date, or holds and should drop.</summary>
    static IResult ObtenerAsignacion(Peticion p)
    {
        var locales = (p.Cuerpo as JsonObject ?? new JsonObject()).ToDictionary(kv => long.TryParse(kv.Key, out var l) ? l : 0, kv => kv.Value?.ToString());
        var mias = p.Estado.Ots.Where(o => o.Num("idUsuarioTecnicoResponsable") == p.U.IdUsuario && o.Num("idEstado") is not (ANULADA or CERRADA)).ToList();
        return W(new
        {
            listaOtsNuevas = mias.Where(o => !locales.ContainsKey(o.Num("idOt")!.Value)).Select(o => o.Num("idOt")),
            listaOtsActualizadas = mias.Where(o => locales.TryGetValue(o.Num("idOt")!.Value, out var t) && J.LeerFecha(t) != J.LeerFecha(o.Txt("timestamp"))).Select(o => o.Num("idOt")),
            listaOtsEliminar = locales.Keys.Where(id => mias.All(o => o.Num("idOt") != id))
        });
    }

    /// <summary>Takes the order the device sends: its fields, state change and lists (by id; new rows get ids, rows marked eliminarDeServidor go).</summary>
    static IResult Actualizar(Peticion p)
    {
        if (J.SinNulos(p.Cuerpo?.DeepClone()) is not JsonObject c || c.Num("idOt") is not long id) return W(null, -2, "No se ha recibido la OT");
        p.Ctx.Request.RouteValues["id"] = id.ToString();
        var tecnico = p.RL("idTecnico") is long idTecnico ? p.Estado.Lista("operarios").FirstOrDefault(o => o.Num("idOperario") == idTecnico) : null;
        if (Ot(p) is JsonObject actual && c.Num("idEstado") == EJECUCION && actual.Num("idEstado") != EJECUCION && !actual.Si("ejeOtAntesFechaIni")
            && J.LeerFecha(actual.Txt("fechaInicioPrevista")) > DateTime.Now)
            return Fallo(400, "WS_ERROR_OT_NO_PERMITE_INICIAR", "La OT no puede iniciarse antes de su fecha de inicio prevista");
        return Modificar(p, ot =>
        {
            string[] propios = { "idOt", "timestamp", "trazas", "idAppSesionBloq", "nombreEstado", "idEstado", "pendienteSinc" };
            var claves = new Dictionary<string, string> { ["tareas"] = "idTarea", ["materiales"] = "id", ["registrosHorasTecnicos"] = "id", ["documentos"] = "idDocumento", ["objetos"] = "idObjeto", ["atributosLibres"] = "idAtributo" };
            foreach (var (k, v) in c.Where(kv => !propios.Contains(kv.Key)).ToList())
            {
                if (v is JsonArray filas && claves.TryGetValue(k, out var clave))
                    ot[k] = Fusionar(p, ot[k] as JsonArray, filas, clave, id);
                else if (v is not JsonArray)
                    ot[k] = v!.DeepClone();
            }
            if (tecnico != null) AsignarTecnico(ot, tecnico);
            if (c.Num("idEstado") is long estado) CambiarEstado(p, ot, estado);
            return null;
        }, true);
    }

    static JsonArray Fusionar(Peticion p, JsonArray? actuales, JsonArray enviadas, string clave, long idOt)
    {
        var filas = (actuales ?? new JsonArray()).OfType<JsonObject>().Select(f => f.Copia()).ToList();
        foreach (var fila in enviadas.OfType<JsonObject>())
        {
            long? id = fila.Num(clave);
            filas.RemoveAll(f => id != null && f.Num(clave) == id);
            if (fila.Si("eliminarDeServidor")) continue;
            var nueva = fila.Copia("pendienteSinc", "eliminarDeServidor", "ubicacionTemporal");
            if (id == null) nueva[clave] = p.Estado.NuevoId();
            if (clave != "idObjeto" && clave != "idAtributo") nueva["idOt"] = idOt;
            if (nueva["contenido"] != null)
            {
                p.Estado.Documentos[nueva.Num(clave)!.Value] = nueva.Copia();
                nueva.Remove("contenido");
            }
            filas.Add(nueva);
        }
        return new JsonArray(filas.ToArray<JsonNode?>());
    }

    static IResult CrearCorrectiva(Peticion p)
    {
        var origen = long.TryParse(p.Q("ID_OT"), out var idOrigen) ? p.Estado.Ots.FirstOrDefault(o => o.Num("idOt") == idOrigen) : null;
        if (p.Q("ID_OT") != null && origen == null) return W(null, -1, "La OT de origen no existe");
        long id = p.Estado.NuevoId();
        var tipo = p.Estado.Datos.Num("idSolicitudTipoCorrectiva");
        var ot = new JsonObject
        {
            ["idOt"] = id, ["asunto"] = p.Q("ASUNTO") ?? (origen != null ? $"Correctiva de la OT {idOrigen}" : "OT correctiva"),
            ["observaciones"] = p.Q("OBSERVACIONES"), ["idSolicitudTipo"] = tipo,
            ["nombreSolicitudTipo"] = Catalogo(p.Estado, "solicitudTipo").FirstOrDefault(t => t.Num("id") == tipo)?.Txt("nombre"),
            ["fechaCreacion"] = J.Fecha(DateTime.Now), ["permiteCrearTareas"] = true, ["asignable"] = true, ["ejeOtAntesFechaIni"] = true,
            ["tareas"] = new JsonArray(), ["trazas"] = new JsonArray()
        };
        foreach (var k in new[] { "idEspacio", "nombreEspacio", "nombreIdentificadorEspacio", "idZona", "nombreZona", "nombreIdentificadorZona", "idGrupoTecnicos", "nombreGrupoTecnicos" })
            ot[k] = origen?[k]?.DeepClone();
        if (origen == null && Operario(p.Estado, p.U.IdUsuario) is JsonObject op) ot["idGrupoTecnicos"] = op.Num("idGrupoTecnicos");
        J.SinNulos(ot);
        p.Estado.Ots.Add(ot);
        p.Ctx.Request.RouteValues["id"] = id.ToString();
        CambiarEstado(p, ot, PENDIENTE);
        ot["timestamp"] = J.Fecha(DateTime.Now);
        return W(id);
    }
}
