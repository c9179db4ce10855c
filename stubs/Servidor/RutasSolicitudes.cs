// Stand-in for the company's backend: service catalogue, requests (creation, lists, receiving), QR codes and the
// location and type lists.
using System.Text.Json.Nodes;
using static Servidor.AplicacionServidor;
using static Servidor.Rutas;

namespace Servidor;

public static class RutasSolicitudes
{
    const long ESTADO_PENDIENTE_RECEPCIONAR = 6;

    public static void Mapear(Rutas r)
    {
        r.Map("GET,POST", S2 + "/servicio", p => W(p.Estado.Lista("servicios")));
        r.Map("GET,POST", S2 + "/servicio/{id:long}", p =>
            Servicio(p.Estado, p.RL("id")) is JsonObject s ? W(s.Copia()) : W(null, -1, "El servicio no existe"));
        r.Map("GET,POST", S2 + "/servicio/solicitudDirecta", p => W(p.Estado.Datos["servicioSolicitudDirecta"]?.DeepClone()));

        r.Map("PUT,POST", S2 + "/solicitud", AltaSolicitud);
        r.Map("PUT", T + "/gmantenimiento/solicitud", AltaSolicitud);
        r.Map("GET", S2 + "/solicitud", p =>
        {
            var filtros = J.Objeto(p.Q("filtros") ?? p.Q("FILTROS"));
            return W(p.Estado.Solicitudes.Where(s => s.Num("idUsuario") == p.U.IdUsuario && J.CumpleFiltros(s, filtros))
                .OrderByDescending(s => s.Num("idSolicitud")).Select(s => s.Copia("idUsuario")));
        });
        r.Map("GET,POST", S2 + "/solicitud/{id:long}", p =>
            SolicitudDe(p) is JsonObject s ? W(s.Copia("idUsuario")) : W(null, -1, "La solicitud no existe"));
        r.Map("POST,PUT", S2 + "/solicitud/{id:long}/recepcionar", Recepcionar);
        r.Map("GET,POST", S2 + "/qr/{codigo}", LeerQr);

        r.Map("GET,POST", T + "/gespacios/espacio", p =>
        {
            var espacios = p.Estado.Lista("espacios");
            foreach (var e in espacios)
                e["tieneHijos"] = espacios.Any(h => h.Num("idPadre") == e.Num("idEspacio"));
            long? padre = long.TryParse(p.Q("ID_PADRE"), out var l) ? l : null;
            return W(p.Pagina(espacios.Where(e => padre == null || e.Num("idPadre") == padre), "nombreEspacio", "nombreIdentificadorEspacio", "referencia"));
        });
        r.Map("GET,POST", T + "/gespacios/zona", p =>
        {
            var filtros = J.Objeto(p.Q("FILTROS"));
            string? padre = filtros?.Txt("id_espacio_padre");
            return W(p.Pagina(p.Estado.Lista("zonas").Where(z => padre == null || z.Txt("idEspacio") == padre), "nombreZona", "nombreIdentificadorZona", "referenciaZona"));
        });
        r.Map("GET,POST", T + "/ginventario/familia", p => W(p.Pagina(p.Estado.Lista("familias"), "nombreFamilia", "nombreRecursivoFamilia")));
        r.Map("GET,POST", T + "/nucleo/tiposDocumento", p => W(p.Pagina(p.Estado.Lista("tiposDocumento"), "nombreTipoDocumento")));
        r.Map("GET,POST", T + "/gmantenimiento/tipoHora", p => W(p.Pagina(p.Estado.Lista("tiposHora"), "nombreTipoHora")));
        r.Map("GET,POST", T + "/gmantenimiento/tipoServicio", p =>
            W(p.Pagina(Servicios(p.Estado).Where(s => s.Si("solicitable")).Select(s => s.Copia("listaHijos")), "nombre", "nombreRecursivo")));
    }

    /// <summary>Every service of the catalogue tree and the direct-request one, flattened.</summary>
    public static IEnumerable<JsonObject> Servicios(Estado e)
    {
        IEnumerable<JsonObject> Recorrer(JsonNode? nodos) =>
            (nodos as JsonArray ?? new JsonArray()).OfType<JsonObject>().SelectMany(s => Recorrer(s["listaHijos"]).Prepend(s));
        var todos = Recorrer(e.Datos["servicios"]);
        return e.Datos["servicioSolicitudDirecta"] is JsonObject directa ? todos.Append(directa) : todos;
    }

    static JsonObject? Servicio(Estado e, long? id) => Servicios(e).FirstOrDefault(s => s.Num("idServicio") == id);

    static JsonObject? SolicitudDe(Peticion p) =>
        p.Estado.Solicitudes.FirstOrDefault(s => s.Num("idSolicitud") == p.RL("id") && s.Num("idUsuario") == p.U.IdUsuario);

    static JsonObject? Buscar(Estado e, string lista, string clave, long? id) =>
        id == null ? null : (e.Datos[lista] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(o => o.Num(clave) == id);

    static string NombreEstado(Estado e, long id) => e.Datos["estadosSolicitud"]?.Txt(id.ToString()) ?? id.ToString();

    public static void CambiarEstado(Estado e, JsonObject s, long estado)
    {
        s["idEstado"] = estado;
        s["nombreEstado"] = NombreEstado(e, estado);
        s["requiereRecepcionar"] = estado == ESTADO_PENDIENTE_RECEPCIONAR;
    }

    /// <summary>Checks and keeps a request the app sends, with its documents and free attributes; answers its new id.</summary>
    static IResult AltaSolicitud(Peticion p)
    {
        var e = p.Estado;
        if (J.SinNulos(p.Cuerpo?.DeepClone()) is not JsonObject c) return W(null, -2, "No se ha recibido la solicitud");
        var servicio = Servicio(e, c.Num("idServicioTipo"));
        if (servicio == null || !servicio.Si("solicitable")) return W(null, -2, "El servicio indicado no existe o no admite solicitudes");
        string? descripcion = c.Txt("descripcion");
        if (servicio.Si("obligatorioDescripcionDetallada") && string.IsNullOrWhiteSpace(descripcion))
            return W(null, -2, "La descripción es obligatoria para este servicio");

        var espacio = Buscar(e, "espacios", "idEspacio", c.Num("idEspacio"));
        var zona = Buscar(e, "zonas", "idZona", c.Num("idZona"));
        var objeto = Buscar(e, "objetos", "idObjeto", c.Num("idElemento"));
        if ((c.Num("idEspacio") != null && espacio == null) || (c.Num("idZona") != null && zona == null) || (c.Num("idElemento") != null && objeto == null))
            return W(null, -2, "La ubicación indicada no existe");
        if (espacio != null && zona != null && zona.Num("idEspacio") != espacio.Num("idEspacio"))
            return W(null, -2, "La zona no pertenece al inmueble indicado");
        if (servicio.Si("obligatorioUbicacion") && espacio == null && string.IsNullOrWhiteSpace(c.Txt("ubicacion")) && c.Txt("coordenadaX") == null)
            return W(null, -2, "La ubicación es obligatoria para este servicio");
        var prioridad = (servicio["valoresPrioridad"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(v => v.Num("id") == c.Num("idPrioridad"));
        if (c.Num("idPrioridad") != null && prioridad == null) return W(null, -2, "La prioridad indicada no existe para este servicio");

        var (atributos, errorAtributos) = Atributos(servicio, c["atributosLibres"] as JsonArray);
        if (errorAtributos != null) return W(null, -2, errorAtributos);

        long maximo = long.TryParse(e.Constante("NUCLEO.GDOCUMENTAL.TAMANO_MAX_FICHERO_UPLOAD"), out var m) ? m : long.MaxValue;
        var documentos = new JsonArray();
        var nuevos = new List<JsonObject>();
        foreach (var d in (c["documentos"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
        {
            byte[] bytes;
            try { bytes = Convert.FromBase64String(d.Txt("contenido") ?? ""); }
            catch (FormatException) { return W(null, -2, $"El documento {d.Txt("nombreDocumento")} no es válido"); }
            if (bytes.Length == 0) return W(null, -2, $"El documento {d.Txt("nombreDocumento")} está vacío");
            if (bytes.Length > maximo) return W(null, -2, $"El documento {d.Txt("nombreDocumento")} supera el tamaño máximo de {maximo} bytes");
            var doc = d.Copia("ubicacionTemporal", "pendienteSinc", "contenido");
            doc["idDocumento"] = e.NuevoId();
            doc["nombreTipoDocumento"] ??= Buscar(e, "tiposDocumento", "idTipoDocumento", doc.Num("idTipoDocumento"))?.Txt("nombreTipoDocumento");
            documentos.Add(J.SinNulos(doc));
            var guardado = doc.Copia();
            guardado["contenido"] = d.Txt("contenido");
            guardado["idUsuario"] = p.U.IdUsuario;
            nuevos.Add(guardado);
        }
        foreach (var d in nuevos) e.Documentos[d.Num("idDocumento")!.Value] = d;

        long id = e.NuevoId();
        var s = new JsonObject
        {
            ["idSolicitud"] = id, ["idUsuario"] = p.U.IdUsuario,
            ["asunto"] = string.IsNullOrWhiteSpace(c.Txt("asunto")) ? Resumen(descripcion) ?? servicio.Txt("nombre") : c.Txt("asunto"),
            ["descripcion"] = descripcion, ["fechaEntregaPrevista"] = c.Txt("fechaEntregaPrevista"), ["fechaRegistro"] = J.Fecha(DateTime.Now),
            ["idPrioridad"] = prioridad?.Num("id"), ["nombrePrioridad"] = prioridad?.Txt("nombre"),
            ["valoresPrioridad"] = servicio["valoresPrioridad"]?.DeepClone(), ["ubicacion"] = c.Txt("ubicacion"),
            ["idEspacio"] = espacio?.Num("idEspacio"), ["nombreEspacio"] = espacio?.Txt("nombreEspacio"),
            ["nombreIdentificadorEspacio"] = espacio?.Txt("nombreIdentificadorEspacio"), ["referenciaEspacio"] = espacio?.Txt("referencia"),
            ["idZona"] = zona?.Num("idZona"), ["nombreZona"] = zona?.Txt("nombreZona"), ["referenciaZona"] = zona?.Txt("referenciaZona"),
            ["idElemento"] = objeto?.Num("idObjeto"), ["nombreElemento"] = objeto?.Txt("nombreObjeto"), ["referenciaElemento"] = objeto?.Txt("referencia"),
            ["idServicioTipo"] = servicio.Num("idServicio"), ["nombreServicioTipo"] = servicio.Txt("nombre"),
            ["servicioTipo"] = servicio.Copia("listaHijos"),
            ["coordenadaX"] = c["coordenadaX"]?.DeepClone(), ["coordenadaY"] = c["coordenadaY"]?.DeepClone(),
            ["atributosLibres"] = atributos, ["documentos"] = documentos
        };
        CambiarEstado(e, s, 1);
        e.Solicitudes.Add(J.SinNulos(s)!.AsObject());
        e.Notificar(p.U.IdUsuario, "Solicitud registrada", $"Su solicitud {id} ({s.Txt("asunto")}) se ha registrado.", $"{{\"idSolicitud\":{id}}}");
        Console.WriteLine($"[solicitud] {id} de {p.U.NombreUsuario}: {servicio.Txt("nombre")} ({documentos.Count} documentos)");
        return W(id);
    }

    static string? Resumen(string? texto) =>
        string.IsNullOrWhiteSpace(texto) ? null : texto.Trim().Length <= 50 ? texto.Trim() : texto.Trim()[..50];

    /// <summary>
    /// The definitions of the service's free attributes with the values sent, checked by data type
    /// (1 text, 2 number, 3 date dd/MM/yyyy, 4 S/N, 5 id of one of its values) and by obligation.
    /// </summary>
    static (JsonArray, string?) Atributos(JsonObject servicio, JsonArray? enviados)
    {
        var resultado = new JsonArray();
        var valores = (enviados ?? new JsonArray()).OfType<JsonObject>().GroupBy(a => a.Num("idAtributo") ?? 0).ToDictionary(g => g.Key, g => g.Last().Txt("valor"));
        var definiciones = (servicio["atributosLibres"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().ToList();
        if (valores.Keys.FirstOrDefault(k => definiciones.All(d => d.Num("idAtributo") != k)) is long ajeno && ajeno != 0)
            return (resultado, $"El atributo {ajeno} no pertenece al servicio");
        foreach (var d in definiciones)
        {
            string? valor = valores.GetValueOrDefault(d.Num("idAtributo") ?? 0);
            string etiqueta = d.Txt("etiqueta") ?? "";
            if (string.IsNullOrWhiteSpace(valor))
            {
                if (d.Si("obligatorio")) return (resultado, $"El campo {etiqueta} es obligatorio");
            }
            else
            {
                bool valido = d.Num("idTipoDatoSencillo") switch
                {
                    2 => decimal.TryParse(valor.Replace(',', '.'), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out _),
                    3 => J.LeerFecha(valor) != null,
                    4 => valor is "S" or "N",
                    5 => (d["valores"] as JsonArray)?.OfType<JsonObject>().Any(v => v.Txt("idValorEnumerado") == valor) == true,
                    _ => d.Num("longitudMaxima") is not long max || valor.Length <= max
                };
                if (!valido) return (resultado, $"El valor de {etiqueta} no es válido");
            }
            var a = d.Copia();
            if (valor != null) a["valor"] = valor;
            resultado.Add(a);
        }
        return (resultado, null);
    }

    static IResult Recepcionar(Peticion p)
    {
        var s = SolicitudDe(p);
        if (s == null) return Fallo(404, null, "La solicitud no existe");
        if (!p.U.Acciones.Contains("RECEPCIONARSOLICITUD")) return Fallo(403, null, "No tiene permiso para recepcionar solicitudes");
        if (s.Num("idEstado") != ESTADO_PENDIENTE_RECEPCIONAR) return Fallo(409, null, "La solicitud no está pendiente de recepcionar");
        bool aceptada = p.Cuerpo.Si("recepcionAceptada");
        string? observaciones = p.Cuerpo.Txt("observaciones");
        if (!aceptada && string.IsNullOrWhiteSpace(observaciones)) return Fallo(400, null, "Indique el motivo del rechazo");
        CambiarEstado(p.Estado, s, aceptada ? 7 : 2);
        s["recepcionAceptada"] = aceptada;
        s["fechaRecepcion"] = J.Fecha(DateTime.Now);
        if (observaciones != null) s["observacionesRecepcion"] = observaciones;
        Console.WriteLine($"[solicitud] {s.Txt("idSolicitud")} {(aceptada ? "aceptada" : "rechazada")} por {p.U.NombreUsuario}: {observaciones}");
        return Json(s.Copia("idUsuario"));
    }

    /// <summary>The space, zone and object a code points at (an object brings its zone and space, a zone its space).</summary>
    static IResult LeerQr(Peticion p)
    {
        string crudo = p.Ctx.Features.Get<Microsoft.AspNetCore.Http.Features.IHttpRequestFeature>()?.RawTarget ?? p.R("codigo") ?? "";
        string codigo = System.Web.HttpUtility.UrlDecode(crudo.Split('?')[0].Split('/')[^1]);
        var destino = p.Estado.Datos["codigosQR"]?[codigo];
        if (destino == null) return Fallo(404, null, "Código QR no reconocido");
        var e = p.Estado;
        var objeto = destino.Txt("tipo") == "OBJETO" ? Buscar(e, "objetos", "idObjeto", destino.Num("id")) : null;
        var zona = destino.Txt("tipo") == "ZONA" ? Buscar(e, "zonas", "idZona", destino.Num("id")) : Buscar(e, "zonas", "idZona", objeto?.Num("idZona"));
        var espacio = destino.Txt("tipo") == "ESPACIO" ? Buscar(e, "espacios", "idEspacio", destino.Num("id"))
            : Buscar(e, "espacios", "idEspacio", (zona ?? objeto)?.Num("idEspacio"));
        var resultado = new JsonObject { ["ESPACIO"] = espacio?.Copia(), ["ZONA"] = zona?.Copia(), ["OBJETO"] = objeto?.Copia() };
        return W(J.SinNulos(resultado));
    }
}
