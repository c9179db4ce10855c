/*
 * Holds the state of a filter popup. It loads option lists (states, request types, priorities and
 * categories) from the local databases, fills its bindable properties from the dictionary returned
 * by the injected Interfaz store, and on apply rebuilds that dictionary from the properties,
 * stores it and reports through the MarcarEmbudoAlerta callback whether the result differs from
 * the defaults. Loading starts from the constructor without being awaited, and the option lists
 * must exist before stored selections are matched, because each selection is looked up in its
 * list. Setters turn blank text, false flags and entries with a null Id into null, so the save
 * step leaves those out. Scanned QR codes can fill the object, space or zone fields, and
 * CompruebaFiltrosPorDefecto compares any filter dictionary with the user's preferences.
 */
using System;
namespace RenleZa.Presentacion.ModeloVista.ot2;

using RenleZa.Nucleo;
using RenleZa.Nucleo.Componentes;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb.ModeloJson.ot2;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Command = Microsoft.Maui.Controls.Command;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

/// <summary>
/// ModeloVista del PopupFiltros.
/// </summary>
public class PopupFiltrosModeloVista : BaseModeloVista
{
    /// <summary>
    /// Synthetic state that stands for a group of states. Its Id -990 does not come from the
    /// database. CargarFiltros maps the stored string valor_estado_agrupado_en_curso to this entry,
    /// and GuardarFiltros maps it back, so the Id is only used for matching inside ListaEstadoOTs.
    /// </summary>
    public static EstadoOT EnCurso = new EstadoOT
    {
        Id = -990,
        Nombre = Traductor.Traducir("estadoOT.estadoAgrupadoEnCurso")
    };

    /// <summary>
    /// Second synthetic grouped state, with Id -991. It pairs with
    /// valor_estado_agrupado_pendientes_cerrar in the same way EnCurso pairs with its string.
    /// </summary>
    public static EstadoOT PendienteCerrar = new EstadoOT
    {
        Id = -991,
        Nombre = Traductor.Traducir("estadoOT.estadoAgrupadoPendientesCerrar")
    };

    /// <summary>
    /// Synthetic category, with Id -990 like EnCurso but in a different list. It is never saved
    /// under its own Id: GuardarFiltros writes it as "rutinaria" = true plus the Preventivo
    /// category Id, and CargarFiltros turns that pair back into this entry.
    /// </summary>
    public static Categoria Rutinas = new Categoria
    {
        Id = -990,
        Nombre = Traductor.Traducir("categoriaOT.rutinas")
    };
    /// <summary>
    /// Each read builds the text "1,2,3", with no spaces. It is written under "estado_ot" and
    /// matched again by exact string equality, so any change to the format breaks the round trip.
    /// CompruebaFiltrosPorDefecto also treats this exact value as the default state.
    /// </summary>
    public static string valor_estado_agrupado_en_curso
    {
        get { return 1L.ToString() + "," + 2L.ToString() + "," + 3L.ToString(); }
    }
    /// <summary>
    /// Builds "4,8", which is stored and compared by exact string equality just like the
    /// in-progress group string.
    /// </summary>
    public static string valor_estado_agrupado_pendientes_cerrar => 4L.ToString() + "," + 8L.ToString();

    //
    // Datos
    private readonly Interfaz<Dictionary<string, object>> Filtros;
    /// <summary>
    /// Callback passed in at construction. GuardarFiltros calls it with true when the saved
    /// dictionary is not the default one.
    /// </summary>
    private Action<bool> MarcarEmbudoAlerta;

    private bool _BuscadorOTs = false;

    /// <summary>
    /// Set once from the constructor. EliminarFiltros copies it into Asignable, so the reset state
    /// of that flag depends on how the popup was opened.
    /// </summary>
    public bool BuscadorOTs
    {
        get => _BuscadorOTs;
        set => SetValue(ref _BuscadorOTs, value);
    }

    private ObservableCollection<Categoria> _ListaCategorias;

    /// <summary>
    /// Rebuilt by CargarValoresListaFiltrosCategoria only after the database lists load. Stored
    /// category Ids are matched against this collection, so it stays null if those loads fail.
    /// </summary>
    public ObservableCollection<Categoria> ListaCategorias
    {
        get => _ListaCategorias;
        set => SetValue(ref _ListaCategorias, value);
    }

    private Categoria _Categoria;

    public Categoria Categoria
    {
        get => _Categoria;
        set
        {
            // An entry whose Id is null is stored as null, so choosing an option without an Id
            // clears the category filter.
            SetValue(ref _Categoria, value?.Id == null ? null : value);
            // Computed from the incoming value, not the stored field: true for Rutinas (Id -990)
            // and null for any other category or for null, never false.
            Rutinaria = value?.Id == Rutinas.Id ? true : null;
        }
    }

    private ObservableCollection<SolicitudTipo> _ListaSolicitudTipos;

    public ObservableCollection<SolicitudTipo> ListaSolicitudTipos
    {
        get => _ListaSolicitudTipos;
        set => SetValue(ref _ListaSolicitudTipos, value);
    }

    private SolicitudTipo _SolicitudTipo;

    public SolicitudTipo SolicitudTipo
    {
        get => _SolicitudTipo;
        // Same null-Id rule as Categoria: an option without an Id leaves no request-type filter.
        set => SetValue(ref _SolicitudTipo, value?.Id == null ? null : value);
    }

    private bool? _Asignable;

    /// <summary>
    /// The field only ever holds true or null, because the setter turns false and null into null.
    /// The getter reports null as false to the view, so GuardarFiltros reads the field itself to
    /// tell whether the flag was set.
    /// </summary>
    public bool? Asignable
    {
        get => _Asignable.GetValueOrDefault();
        set => SetValue(ref _Asignable, value == true ? value : null);
    }

    private string _AsuntoObservaciones;

    public string AsuntoObservaciones
    {

        get => _AsuntoObservaciones;
        // Whitespace-only input becomes null. GuardarFiltros then skips it, and a cleared text box
        // leaves no key in the saved dictionary. The other text filters below follow the same
        // rule.
        set => SetValue(ref _AsuntoObservaciones, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _ComentarioTecnico;

    public string ComentarioTecnico
    {

        get => _ComentarioTecnico;
        set => SetValue(ref _ComentarioTecnico, string.IsNullOrWhiteSpace(value) ? null : value);
    }
    private ObservableCollection<EstadoOT> _ListaEstadoOTs;

    public ObservableCollection<EstadoOT> ListaEstadoOTs
    {
        get => _ListaEstadoOTs;
        set => SetValue(ref _ListaEstadoOTs, value);
    }

    private EstadoOT _EstadoOT;

    public EstadoOT EstadoOT
    {
        get => _EstadoOT;
        // Same null-Id rule. EnCurso and PendienteCerrar carry Ids, so selecting a grouped state
        // keeps it.
        set => SetValue(ref _EstadoOT, value?.Id == null ? null : value);
    }
    private ObservableCollection<Prioridad> _ListaPrioridades;

    public ObservableCollection<Prioridad> ListaPrioridades
    {
        get => _ListaPrioridades;
        set => SetValue(ref _ListaPrioridades, value);
    }

    private Prioridad _Prioridad;

    public Prioridad Prioridad
    {
        get => _Prioridad;
        set => SetValue(ref _Prioridad, value?.Id == null ? null : value);
    }

    private string _IdEspacio;

    public string IdEspacio
    {
        get => _IdEspacio;
        // Unlike ReferenciaEspacio, the id is stored exactly as given. GuardarFiltros writes it
        // whenever it is not null.
        set => SetValue(ref _IdEspacio, value);
    }

    private string _IdOT;

    public string IdOT
    {
        get => _IdOT;
        // Saved trimmed, and only when not blank.
        set => SetValue(ref _IdOT, value);
    }

    private string _ReferenciaEspacio;

    public string ReferenciaEspacio
    {
        get => _ReferenciaEspacio;
        // Display text that travels with IdEspacio. Both are set together by a QR read, by
        // CommandEliminarIdEspacio and by EliminarFiltros.
        set => SetValue(ref _ReferenciaEspacio, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _IdZona;
    public string IdZona
    {
        get => _IdZona;
        set => SetValue(ref _IdZona, value);
    }

    private string _ReferenciaZona;
    public string ReferenciaZona
    {

        get => _ReferenciaZona;
        set => SetValue(ref _ReferenciaZona, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private FechaPredefinida _FechaPredefinida;
    public FechaPredefinida FechaPredefinida
    {
        get => _FechaPredefinida;
        set
        {
            SetValue(ref _FechaPredefinida, value);

            // Only a non-null option recomputes the date range. Setting null just stores null and
            // leaves the dates as they are, which lets FechaPredefinidaSeleccionada clear this
            // property from its default branch without looping.
            if (value != null)
            {
                FechaPredefinidaSeleccionada(value.Id);
            }
        }
    }

    /// <summary>
    /// True while the date pickers are editable. FechaPredefinidaSeleccionada sets it to false for
    /// options 1 to 4, which fill the range themselves.
    /// </summary>
    private bool _MostrarPickerFecha = true;
    public bool MostrarPickerFecha
    {
        get => _MostrarPickerFecha;
        set => SetValue(ref _MostrarPickerFecha, value);
    }

    private DateTime? _FechaInicioPrevistaIni;

    /// <summary>
    /// Lower bound of the planned-start range. It is written by the pickers, by
    /// FechaPredefinidaSeleccionada, or by CargarFiltros from "fecha_prevista_desde".
    /// </summary>
    public DateTime? FechaInicioPrevistaIni
    {
        get => _FechaInicioPrevistaIni;
        set => SetValue(ref _FechaInicioPrevistaIni, value);
    }

    private DateTime? _FechaInicioPrevistaFin;

    /// <summary>
    /// Upper bound of the same range, stored under "fecha_prevista_hasta".
    /// </summary>
    public DateTime? FechaInicioPrevistaFin
    {
        get => _FechaInicioPrevistaFin;
        set => SetValue(ref _FechaInicioPrevistaFin, value);
    }

    private string _NombreServicioTipo;

    public string NombreServicioTipo
    {
        get => _NombreServicioTipo;
        set => SetValue(ref _NombreServicioTipo, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _UsuarioTecnicoAsignado;

    public string UsuarioTecnicoAsignado
    {
        get => _UsuarioTecnicoAsignado;
        set => SetValue(ref _UsuarioTecnicoAsignado, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _NombreGrupoTecnicos;

    public string NombreGrupoTecnicos
    {
        get => _NombreGrupoTecnicos;
        set => SetValue(ref _NombreGrupoTecnicos, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _NombreFamilia;

    public string NombreFamilia
    {
        get => _NombreFamilia;
        set => SetValue(ref _NombreFamilia, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _NombreClasificacionFuncional;

    public string NombreClasificacionFuncional
    {
        get => _NombreClasificacionFuncional;
        set => SetValue(ref _NombreClasificacionFuncional, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _NombreGama;

    public string NombreGama
    {
        get => _NombreGama;
        set => SetValue(ref _NombreGama, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    /// <summary>
    /// Stored under the key "perioricidad_gama", spelled exactly that way in CargarFiltros,
    /// GuardarFiltros and CompruebaFiltrosPorDefecto.
    /// </summary>
    private string _Periodicidad;

    public string Periodicidad
    {
        get => _Periodicidad;
        set => SetValue(ref _Periodicidad, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private string _NombreCatalogo;

    public string NombreCatalogo
    {
        get => _NombreCatalogo;
        set => SetValue(ref _NombreCatalogo, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private bool? _Rutinaria;

    /// <summary>
    /// Not normalised and not written by GuardarFiltros. The saved "rutinaria" key is derived from
    /// Categoria instead.
    /// </summary>
    public bool? Rutinaria
    {
        get => _Rutinaria;
        set => SetValue(ref _Rutinaria, value);
    }

    private string _IdObjeto;

    public string IdObjeto
    {
        get => _IdObjeto;
        set => SetValue(ref _IdObjeto, value);
    }

    private string _ReferenciaObjeto;
    public string ReferenciaObjeto
    {

        get => _ReferenciaObjeto;
        set => SetValue(ref _ReferenciaObjeto, string.IsNullOrWhiteSpace(value) ? null : value);
    }

    private bool? _PendienteSinc;

    /// <summary>
    /// Same true-or-null pattern as Asignable. GuardarFiltros writes "pendiente_sinc" only when the
    /// field is true.
    /// </summary>
    public bool? PendienteSinc
    {
        get => _PendienteSinc.GetValueOrDefault();
        set => SetValue(ref _PendienteSinc, value == true ? value : null);
    }

    private bool? _ErrorSinc;

    /// <summary>
    /// Same pattern as PendienteSinc, for "error_sinc".
    /// </summary>
    public bool? ErrorSinc
    {
        get => _ErrorSinc.GetValueOrDefault();
        set => SetValue(ref _ErrorSinc, value == true ? value : null);
    }

    private bool? _EsOnline;

    /// <summary>
    /// Comes from the constructor. The instance filtrosPorDefecto passes it on, and it decides
    /// whether a missing or false "asignable" makes the filters non-default.
    /// </summary>
    public bool? EsOnline
    {
        get => _EsOnline;
        set => SetValue(ref _EsOnline, value);
    }

    /// <summary>
    /// Starts false. CargarFiltros sets it to true when the configured version check passes, and
    /// nothing here sets it back.
    /// </summary>
    private bool? _MostrarFiltrosVersionRenrotix = false;

    public bool? MostrarFiltrosVersionRenrotix
    {
        get => _MostrarFiltrosVersionRenrotix;
        set => SetValue(ref _MostrarFiltrosVersionRenrotix, value);
    }

    /// <summary>
    /// Starts false. CargarFiltros sets it to true when the user holds the technician-filter
    /// functionality token.
    /// </summary>
    private bool? _MostrarFiltrosVersionRenrotix12_6_06 = false;

    public bool? MostrarFiltrosVersionRenrotix12_6_06
    {
        get => _MostrarFiltrosVersionRenrotix12_6_06;
        set => SetValue(ref _MostrarFiltrosVersionRenrotix12_6_06, value);
    }


    /// <summary>
    /// Starts true. CargarFiltros replaces it with the result of the zone-filter token check.
    /// </summary>
    private bool? _MostrarFiltroZona = true;

    public bool? MostrarFiltroZona
    {
        get => _MostrarFiltroZona;
        set => SetValue(ref _MostrarFiltroZona, value);
    }

    /// <summary>
    /// Raised so the view can re-measure its expanders after their content changes. All three fire
    /// at the end of CargarFiltros, and the "Otros" one also fires after each date-option change.
    /// </summary>
    public event EventHandler? ForceUpdateSizeEventExpanderDatosGenerales;
    public event EventHandler? ForceUpdateSizeEventExpanderOtros;
    public event EventHandler? ForceUpdateSizeEventExpanderElementosAsociados;


    /// <summary>
    /// A new collection built from FechaPredefinida.ListaOpcionesFechasPredefinidas. Selected
    /// options are matched against that static list by Id text.
    /// </summary>
    public ObservableCollection<FechaPredefinida> ListaFechaInicioPrevistaPredefinidas { get; set; } = new ObservableCollection<FechaPredefinida>(FechaPredefinida.ListaOpcionesFechasPredefinidas);

    //
    // Construcción
    public PopupFiltrosModeloVista(bool buscadorOTs, Interfaz<Dictionary<string, object>> interfazFiltros, Action<bool> MarcarEmbudoAlerta, bool esOnline = false)
    {
        BuscadorOTs = buscadorOTs;
        Filtros = interfazFiltros;
        // "this." is required because the parameter has the same name as the field.
        this.MarcarEmbudoAlerta = MarcarEmbudoAlerta;
        EsOnline = esOnline;

        // The load task is started and discarded, so the constructor returns before the lists and
        // stored values arrive. They reach the view later through change notifications. EsOnline
        // and Filtros are assigned first because the load reads them.
        _ = LoadDataAsync().ConfigureAwait(false);
    }

    //
    // Rutinas
    public override async Task LoadDataAsync()
    {
        // The base load runs first. CargarFiltros then loads the lists and applies the stored
        // filter values.
        await base.LoadDataAsync();
        await CargarFiltros();
    }

    /// <summary>
    /// Command que restablece los filtros.
    /// </summary>
    public ICommand CommandEliminarFiltros
    {
        // Each read of the property creates a new Command around the same method.
        get => new Command(EliminarFiltros);
    }

    /// <summary>
    /// Command que elimina la fecha de inicio mínima del filtro.
    /// </summary>
    public ICommand CommandEliminarFechaInicioPrevistaIni
    {
        get => new Command(EliminarFechaInicioPrevistaIni);
    }

    /// <summary>
    /// Command que elimina la fecha de inicio máxima del filtro.
    /// </summary>
    public ICommand CommandEliminarFechaInicioPrevistaFin
    {
        get => new Command(EliminarFechaInicioPrevistaFin);
    }

    /// <summary>
    /// Método que elimina la fecha del filtro con la restricción de fecha inicio mayor o igual que.
    /// </summary>
    private void EliminarFechaInicioPrevistaIni()
    {
        FechaInicioPrevistaIni = null;
    }

    /// <summary>
    /// Método que elimina la fecha del filtro con la restricción de fecha inicio menor o igual que.
    /// </summary>
    private void EliminarFechaInicioPrevistaFin()
    {
        FechaInicioPrevistaFin = null;
    }

    /// <summary>
    /// Método que elimina el id del espacio y su referencia de la vista.
    /// </summary>
    public ICommand CommandEliminarIdEspacio
    {
        // Clears the id and its display text together, so the saved dictionary never keeps one
        // without the other.
        get => new Command(() =>
        {
            IdEspacio = null;
            ReferenciaEspacio = null;
        });
    }

    /// <summary>
    /// Método que elimina el id del objeto y su referencia de la vista.
    /// </summary>
    public ICommand CommandEliminarIdObjeto
    {
        get => new Command(() =>
        {
            IdObjeto = null;
            ReferenciaObjeto = null;
        });
    }

    /// <summary>
    /// Método que elimina el id de la zona y su referencia de la vista.
    /// </summary>
    public ICommand CommandEliminarIdZona
    {
        get => new Command(() =>
        {
            IdZona = null;
            ReferenciaZona = null;
        });
    }
    //Busca el espacio, el objeto o la zona a traves del QR
    public async Task CodigoQRLeido(string codigo)
    {
        // Any exception from parsing, number conversion or validation reaches the catch, which
        // logs it and shows the read-error alert. A code that parses but fails validation shows
        // the invalid-QR alert instead.
        try
        {
            //utilizamos la clase codigo QR para representar ambos formatos
            CodigoQRJson? codigoData;
            // Text that the MD5 check is run on. For old codes it is the "ID" value; for current
            // codes it is the concatenation built below. It stays null when an old code has no
            // "ID".
            string? token = null;
            //Valores validos para el campo clave de codigo QR
            var objeto = "OBJETO";
            var espacio = "ESPACIO";
            var zona = "ZONA";
            // Entidad must equal one of these three strings exactly. Array.IndexOf compares with
            // string equality, so "objeto" in lower case is rejected.
            var validKeys = new[] { objeto, espacio, zona };

            // Old codes are decoded by CodificadorQR into a key/value dictionary rather than JSON.
            if (CodificadorQR.EsQRAntiguo(codigo))
            {
                //QR de versiones anteriores
                var codigoQR = CodificadorQR.ObtenerQRAntiguo(codigo);

                //recuperamos los elementos del diccionario
                if (codigoQR.TryGetValue("ENTIDAD", out var entidad))
                {
                    codigoData = new CodigoQRJson() { Entidad = entidad };
                }
                else
                {
                    codigoData = new CodigoQRJson();
                }
                if (codigoQR.TryGetValue("ID", out var id))
                {
                    token = id;
                    // Convert.ToInt32 throws on non-numeric text, which leads to the read-error
                    // alert. The generated name puts the Id into a translated label, because old
                    // codes carry no name.
                    codigoData.Id = Convert.ToInt32(id);
                    codigoData.Nombre = Traductor.Traducir("popupFiltros.nombreQRAntiguo", codigoData?.Id.ToString());
                    
                }
                // If "TOKEN" is missing, Token keeps its default value and the MD5 check gets no
                // stored hash to compare with.
                if (codigoQR.TryGetValue("TOKEN", out var tok))
                {
                    codigoData.Token = tok;
                }
            }
            else
            {
                //QR de versiones actuales
                codigoData = JsonConvert.DeserializeObject<CodigoQRJson>(codigo);

                // Joins Id, Entidad and Nombre with no separator. For example, Id 15, Entidad
                // "ESPACIO" and Nombre "Sala" give "15ESPACIOSala".
                token = codigoData.Id + codigoData.Entidad + codigoData.Nombre;
            }

            //VALIDACIONES DEL QR Y DEVOLVEMOS VALORES
            var valid = Array.IndexOf(validKeys, codigoData.Entidad) >= 0;

            var valido = false;
            if (valid)
                valido = Encriptador.ValidarConMD5(token, codigoData.Token);

            if (valido)
            {
                if (codigoData.Entidad == objeto)
                {
                    IdObjeto = codigoData.Id.ToString();

                    if (IdObjeto != null)
                    {
                        // The display reference is the code's own Nombre. When Nombre is empty, a
                        // translated label with the Id is used instead.
                        if (!String.IsNullOrEmpty(codigoData.Nombre))
                        {
                            ReferenciaObjeto = codigoData.Nombre;
                        }
                        else
                        {
                            ReferenciaObjeto = Traductor.Traducir("popupFiltros.nombreQRAntiguo", codigoData?.Id.ToString());
                        }
                    }
                    else
                    {
                        ReferenciaObjeto = null;
                    }

                }
                else if (codigoData.Entidad == espacio)
                {
                    // Same handling as the object branch, applied to the space id and reference.
                    IdEspacio = codigoData.Id.ToString();

                    if (IdEspacio != null)
                    {
                        if (!string.IsNullOrEmpty(codigoData.Nombre))
                        {
                            ReferenciaEspacio = codigoData.Nombre;
                        }
                        else
                        {
                            ReferenciaEspacio = Traductor.Traducir("popupFiltros.nombreQRAntiguo", codigoData?.Id.ToString());
                        }
                    }
                    else
                    {
                        ReferenciaEspacio = null;
                    }
                }
                else if (codigoData.Entidad == zona)
                {
                    // Same handling again, for the zone id and reference. The zone section is only
                    // shown when the zone token check passed.
                    IdZona = codigoData.Id.ToString();

                    if (IdZona != null)
                    {
                        if (!String.IsNullOrEmpty(codigoData.Nombre))
                        {
                            ReferenciaZona = codigoData.Nombre;
                        }
                        else
                        {
                            ReferenciaZona = Traductor.Traducir("popupFiltros.nombreQRAntiguo", codigoData?.Id.ToString());
                        }
                    }
                    else
                    {
                        ReferenciaZona = null;
                    }
                }
            }
            else
            {
                // Reached for a code that parsed but has an unknown entity or fails the MD5 check.
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.QRInvalido"));
            }
        }
        catch (Exception ex)
        {
            Log.e("Error al leer el código QR", ex);
            await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("lectorCodigo.error.errorLeerQR"));
        }

    }

    /// <summary>
    /// Command que abre la cámara para leer el QR.
    /// </summary>
    public IAsyncCommand CommandLeerQR => new AsyncCommand(LeerQR);

    /// <summary>
    /// DisableClick and EnableClick guard against a second tap while the reader is open; when
    /// DisableClick returns false nothing happens. The reader is handed CodigoQRLeido as its
    /// CodigoLeido callback.
    /// </summary>
    private async Task LeerQR()
    {
        if (DisableClick())
        {
            var lectorCodigo = new LectorCodigo
            {
                //Pasamos la referencia al método CodigoQRLeido
                CodigoLeido = CodigoQRLeido
            };
            try
            {


                await lectorCodigo.AbrirLectorAsync();
            }
            catch (LectorCodigoException ex)
            {
                // A LectorCodigoException already carries a message for the user, so it is shown
                // as is. Any other exception is logged, and a generic translated message is shown.
                UtilidadesDialogos.Alerta(ex.Message);
            }
            catch (Exception ex)
            {
                Log.e("Error al abrir el lector de QRs", ex);
                UtilidadesDialogos.Alerta(Traductor.Traducir("lectorCodigo.error.errorAbrirLector"));
            }
            finally
            {
                // Runs on every path, so the button is enabled again after success or failure.
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Command que cierra el popup.
    /// </summary>
    public ICommand CommandCerrarPopup
    {
        get => new Command(CerrarPopup);
    }


    /// <summary>
    /// Método que carga los filtros según los valores que hay en caché.
    /// </summary>
    private async Task CargarFiltros()
    {
        // Must finish first, because the category, type, state and priority values below are
        // looked up in these lists.
        await CargarValoresListasFiltros();

        var baseDatosSolicitudTipo = new BaseDatosSolicitudTipo();
        var baseDatosEstadoOt = new BaseDatosEstadoOT();
        var baseBaseDatosPrioridad = new BaseDatosPrioridad();

        // Keys missing from the stored dictionary leave the matching property as it is. The ones
        // not touched here keep their constructor defaults.
        var filtros = Filtros.Get();

        // The technician value is read, and the section shown, only for users with this token.
        // GuardarFiltros checks the same token before writing the value.
        if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_FILTRO_USUARIO_TECNICO_ASIGNADO))
        {
            MostrarFiltrosVersionRenrotix12_6_06 = true;
            if (filtros.TryGetValue("usuario_tecnico_asignado", out object usuarioTecnicoAsignado))
                this.UsuarioTecnicoAsignado = usuarioTecnicoAsignado?.ToString();

        }

        // The zone section is hidden without the token, and any stored zone values are not read.
        // This mirrors the check in GuardarFiltros.
        if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_FILTRO_ZONA_LISTA_OTS))
        {

            MostrarFiltroZona = true;
            if (filtros.TryGetValue("id_zona", out object idZona))
                this.IdZona = idZona?.ToString();
            if (filtros.TryGetValue("nombre_referencia_zona", out object referenciaZona))
                this.ReferenciaZona = referenciaZona?.ToString();
        }
        else
        {
            MostrarFiltroZona = false;
        }

        // The catalogue and functional-classification filters only apply when the configured
        // version passes this check. Saving repeats the same check.
        if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
        {
            //Inicializamos este valor a true cuando detectemos que la version RenroTix es mayor o igual que >=12.6
            MostrarFiltrosVersionRenrotix = true;

            // Stored "nombre_dependencia_funcional" maps to NombreClasificacionFuncional, and
            // GuardarFiltros maps it back the same way.
            if (filtros.TryGetValue("nombre_catalogo", out object nombreCatalogo))
                this.NombreCatalogo = nombreCatalogo?.ToString();
            if (filtros.TryGetValue("nombre_dependencia_funcional", out object dependenciaFuncional))
                this.NombreClasificacionFuncional = dependenciaFuncional?.ToString();
        }

        if (filtros.TryGetValue("categoria_solicitud", out object idCategoriaSolicitud))
        {
            // This only logs. The lookups below then select nothing if the list is empty.
            if (ListaCategorias == null || !ListaCategorias.Any())
            {
                Log.e("No hay categorías.");
            }

            // When "rutinaria" is set, the stored category id, which is Preventivo, is ignored and
            // the Rutinas entry is selected instead. Nothing is selected if ListaCategorias is null
            // or has no Rutinas entry.
            if (filtros.TryGetValue("rutinaria", out object rutinaria) && (bool)rutinaria)
            {
                Rutinaria = (bool)rutinaria;
                Categoria = idCategoriaSolicitud != null ? ListaCategorias?.FirstOrDefault(categoria => categoria.Id.Equals(Rutinas.Id)) : null;

            }
            else
            {
                Rutinaria = null;
                // Nothing is selected when the stored id is missing from the list. The cast requires the
                // stored value to be a boxed long.
                Categoria = idCategoriaSolicitud != null ? ListaCategorias?.FirstOrDefault(categoria => categoria.Id.Equals((long)idCategoriaSolicitud)) : null;

            }

        }

        // The order number is read back as text, as GuardarFiltros wrote it.
        if (filtros.TryGetValue("id_ot", out object idOt))
            IdOT = idOt?.ToString();

        // As with the category, the stored id must be a boxed long for the cast, and an id missing
        // from the list selects nothing.
        if (filtros.TryGetValue("tipo_ot", out object idSolicitudTipo))
            SolicitudTipo = idSolicitudTipo != null ? ListaSolicitudTipos?.FirstOrDefault(solicitudTipo => solicitudTipo.Id.Equals((long)idSolicitudTipo)) : null;

        if (filtros.TryGetValue("asunto_observaciones", out object asuntoObservaciones))
            AsuntoObservaciones = asuntoObservaciones?.ToString();

        if (filtros.TryGetValue("comentario_tecnico", out object comentarioTecnico))
            ComentarioTecnico = comentarioTecnico?.ToString();

        if (filtros.TryGetValue("estado_ot", out object idEstadoOt))
        {
            long? valorFiltroEstadoOT = null;
            // Maps the stored text back to an entry. "1,2,3" selects EnCurso (-990) and "4,8"
            // selects PendienteCerrar (-991). Any other text is parsed as a number, so "5" looks
            // for Id 5.
            if (valor_estado_agrupado_en_curso.Equals(idEstadoOt?.ToString()))
            {
                valorFiltroEstadoOT = EnCurso.Id!;
            }
            else if (valor_estado_agrupado_pendientes_cerrar.Equals(idEstadoOt?.ToString()))
            {
                valorFiltroEstadoOT = PendienteCerrar.Id!;
            }
            else
            {
                // Text that is not a number gives null, and since Equals(null) matches no list
                // entry, no state is selected.
                valorFiltroEstadoOT = long.TryParse(idEstadoOt?.ToString(), out var result) ? result : null!;
            }

            // FirstOrDefault gives null for an unknown state instead of throwing, like the
            // category, type and priority lookups.
            EstadoOT = ListaEstadoOTs?.FirstOrDefault(estadoOT => estadoOT.Id.Equals(valorFiltroEstadoOT));
        }

        // Needs a boxed long too. An unknown id leaves Prioridad null.
        if (filtros.TryGetValue("prioridad", out object idPrioridad))
            Prioridad = idPrioridad != null ? ListaPrioridades?.FirstOrDefault(prioridad => prioridad.Id.Equals((long)idPrioridad)) : null;

        // The stored key "id_espacio_zona" feeds the space fields, not the zone ones, which use
        // "id_zona".
        if (filtros.TryGetValue("id_espacio_zona", out object idEspacioZona))
            IdEspacio = idEspacioZona?.ToString();

        if (filtros.TryGetValue("nombre_referencia_espacio_zona", out object nombreReferenciaEspacioZona))
            ReferenciaEspacio = nombreReferenciaEspacioZona?.ToString();

        // GuardarFiltros stores the non-null DateTime? and boxing gives a plain DateTime, so this
        // cast holds for dictionaries written by this class.
        if (filtros.TryGetValue("fecha_prevista_desde", out object fechaIni))
            FechaInicioPrevistaIni = (DateTime)fechaIni;

        if (filtros.TryGetValue("fecha_prevista_hasta", out object fechaFin))
            FechaInicioPrevistaFin = (DateTime)fechaFin;

        if (filtros.TryGetValue("nombre_tipo_servicio", out object nombreTipoServicio))
            NombreServicioTipo = nombreTipoServicio.ToString();

        if (filtros.TryGetValue("nombre_grupo_tecnicos", out object nombreGrupoTecnicos))
            NombreGrupoTecnicos = nombreGrupoTecnicos?.ToString();

        if (filtros.TryGetValue("nombre_familia", out object nombreFamilia))
            NombreFamilia = nombreFamilia?.ToString();

        if (filtros.TryGetValue("nombre_gama", out object nombreGama))
            NombreGama = nombreGama?.ToString();

        if (filtros.TryGetValue("perioricidad_gama", out object perioricidadGama))
            Periodicidad = perioricidadGama?.ToString();

        if (filtros.TryGetValue("id_objeto", out object idObjeto))
            IdObjeto = idObjeto?.ToString();

        if (filtros.TryGetValue("referencia_nombre_objeto", out object referenciaNombreObjeto))
            ReferenciaObjeto = referenciaNombreObjeto?.ToString();

        // A missing key counts as false, and the Asignable setter stores false as null.
        if (filtros.TryGetValue("asignable", out object asignable))
            Asignable = (bool)asignable;
        else
            Asignable = false;

        // Read after the explicit dates on purpose. A matched option goes through the setter,
        // which recomputes the range from today and overwrites the dates loaded above. If no
        // option matches, Find returns null and the loaded dates stay.
        if (filtros.TryGetValue("fecha_predefinida", out object valorFechaPredefinida))
        {
            this.FechaPredefinida = FechaPredefinida.ListaOpcionesFechasPredefinidas.Find(fechaPredefinida => fechaPredefinida.Id.ToString().Equals(valorFechaPredefinida.ToString()));
        }

        // The value is only present when it was true at save time, so the setter keeps it as true.
        if (filtros.TryGetValue("error_sinc", out object errorSinc))
            ErrorSinc = (bool)errorSinc;

        if (filtros.TryGetValue("pendiente_sinc", out object pendienteSinc))
            PendienteSinc = (bool)pendienteSinc;

        // Fired once all values are in place, so each expander re-measures its final content.
        ForceUpdateSizeEventExpanderDatosGenerales?.Invoke(this, EventArgs.Empty);
        ForceUpdateSizeEventExpanderElementosAsociados?.Invoke(this, EventArgs.Empty);
        ForceUpdateSizeEventExpanderOtros?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Método que carga los valores de la base de datos en los spinners de los filtros.
    /// </summary>
    private async Task CargarValoresListasFiltros()
    {
        // The three database loads run at the same time.
        var tasks = new Task[]
        {
            CargarValoresListaFiltrosEstadoOT(),
            CargarValoresListaFiltrosSolicitudTipo(),
            CargarValoresListaFiltrosPrioridad()
        };

        try
        {
            // Categories are built only after all three loads succeed. If any load throws,
            // ListaCategorias stays unset and stored category values cannot be matched.
            await Task.WhenAll([.. tasks]);

            CargarValoresListaFiltrosCategoria();
        }
        catch (Exception ex)
        {
            Log.e("Error al cargar valores a las listas de filtros.", ex);

            // Awaiting WhenAll rethrows only the first failure, so each faulted task is logged on
            // its own.
            foreach (var failedTask in tasks.Where(t => t.IsFaulted))
            {
                Log.e("Error en la subtarea.", failedTask.Exception);
            }

            UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
        }
    }

    /// <summary>
    /// Método que carga los filtros de estados de las OTs.
    /// </summary>
    private async Task CargarValoresListaFiltrosEstadoOT()
    {
        //Obtenemos los estados de las OTs desde la caché
        var bdEstadoOT = new BaseDatosEstadoOT();
        var listaEstadoOts = await bdEstadoOT.ObtenerTodoAsync();

        // A null or empty result leaves ListaEstadoOTs as it was, so the grouped states are not
        // offered either.
        if (listaEstadoOts?.Count > 0)
        {
            listaEstadoOts.ForEach(estadoOt =>
            {
                //Guardamos el nombre en el idioma
                estadoOt.Nombre = Traductor.Traducir(estadoOt.TagNombre);
            });

            //Añadimos el filtro vacío
            List<EstadoOT>? listaEstadoOTsVacia = [new EstadoOT { Nombre = " " }];
            //Añadimos los estados agrupados
            List<EstadoOT>? listaEstadoOntAgrupadas = [EnCurso, PendienteCerrar];
            listaEstadoOTsVacia.AddRange(listaEstadoOntAgrupadas);
            listaEstadoOTsVacia.AddRange(listaEstadoOts);

            // Sorted by Id, so PendienteCerrar (-991) comes before EnCurso (-990). The blank
            // entry's place depends on the Id it gets by default.
            ListaEstadoOTs = new ObservableCollection<EstadoOT>(listaEstadoOTsVacia.OrderBy(estadoOT => estadoOT.Id));
        }
    }

    /// <summary>
    /// Método que carga los filtros de categorías de las OTs.
    /// </summary>
    private void CargarValoresListaFiltrosCategoria()
    {
        // Fixed static entries rather than database rows. The list holds three items, so the count
        // check below passes.
        List<Categoria>? listaCategorias = [Categoria.Servicios, Categoria.Preventivo, Categoria.Correctivo];

        if (listaCategorias?.Count > 0)
        {
            //Añadimos el filtro vacío
            List<Categoria>? listaCategoriasVacia = [new Categoria { Nombre = " " }];
            listaCategoriasVacia.AddRange(listaCategorias);
            //Añadimos la categoría agrupada de rutinas
            List<Categoria>? listaRenrotixRutinasRojaGrande = [Rutinas];
            listaCategoriasVacia.AddRange(listaRenrotixRutinasRojaGrande);

            // Kept in insertion order, not sorted: blank, Servicios, Preventivo, Correctivo, then
            // Rutinas.
            ListaCategorias = new ObservableCollection<Categoria>(listaCategoriasVacia);
        }
    }

    /// <summary>
    /// Método que carga los filtros de tipos de solicitud de las OTs.
    /// </summary>
    private async Task CargarValoresListaFiltrosSolicitudTipo()
    {
        //Obtenemos los tipos de solicitud desde la caché
        var bdSolicitudTipo = new BaseDatosSolicitudTipo();
        var listaSolicitudTipo = await bdSolicitudTipo.ObtenerTodoAsync();

        if (listaSolicitudTipo?.Count > 0)
        {
            //Añadimos el filtro vacío
            List<SolicitudTipo>? listaSolicitudTipoVacia = [new SolicitudTipo { Nombre = " " }];
            listaSolicitudTipoVacia.AddRange(listaSolicitudTipo);

            // Sorted by Nombre, with the blank entry included in the sort.
            ListaSolicitudTipos = new ObservableCollection<SolicitudTipo>(listaSolicitudTipoVacia.OrderBy(solicitudTipo => solicitudTipo.Nombre));
        }
    }
    private async Task CargarValoresListaFiltrosPrioridad()
    {
        //Obtenemos las prioridades desde la caché
        var baseDatosPrioridad = new BaseDatosPrioridad();
        var listaPrioridad = await baseDatosPrioridad.ObtenerTodoAsync();

        if (listaPrioridad?.Count > 0)
        {
            //Añadimos el filtro vacío
            List<Prioridad>? listaPrioridadesVacia = [new Prioridad { Nombre = " " }];
            listaPrioridadesVacia.AddRange(listaPrioridad);

            // Same shape as the request types: a blank entry plus the cached rows, sorted by
            // Nombre.
            ListaPrioridades = new ObservableCollection<Prioridad>(listaPrioridadesVacia.OrderBy(prioridad => prioridad.Nombre));
        }
    }
    
    /// <summary>
    /// Command que aplica los filtros y cierra el popup.
    /// </summary>
    public ICommand CommandAplicar
    {
        get => new Command(Aplicar);
    }

    /// <summary>
    /// Método que, al aplicar, actualiza los filtros guardados y cierra el popup.
    /// Aplica los filtros según la información que hay en la vista.
    /// </summary>
    private void Aplicar()
    {
        // When DisableClick returns false the tap is ignored.
        if (DisableClick())
        {
            try
            {
                // If saving throws, PopPopup is skipped, so the popup stays open with a toast and
                // the stored filters keep their previous state.
                GuardarFiltros();

                BasePopup.PopPopup();
            }
            catch (Exception ex)
            {
                Log.e($"Error al aplicar PopupFiltrosVista.", ex);

                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Método para guardar los filtros aplicados.
    /// </summary>
    private void GuardarFiltros()
    {
        // Starts empty, and only filters that are set are added. Filtros.Set replaces the stored
        // dictionary with this one, so cleared filters disappear from it.
        var filtros = new Dictionary<string, object>();

        // These token and version checks mirror CargarFiltros, so values from hidden sections are
        // never saved.
        if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_FILTRO_USUARIO_TECNICO_ASIGNADO))
        {
            if (!String.IsNullOrWhiteSpace(UsuarioTecnicoAsignado))
                filtros.Add("usuario_tecnico_asignado", UsuarioTecnicoAsignado.Trim());
        }

        if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_FILTRO_ZONA_LISTA_OTS))
        {
            if (!String.IsNullOrWhiteSpace(IdZona))
                filtros.Add("id_zona", IdZona.Trim());
            if (!String.IsNullOrWhiteSpace(ReferenciaZona))
                filtros.Add("nombre_referencia_zona", ReferenciaZona.Trim());
        }

        if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
        {
            if (!String.IsNullOrWhiteSpace(NombreClasificacionFuncional))
                filtros.Add("nombre_dependencia_funcional", NombreClasificacionFuncional.Trim());
            if (!String.IsNullOrWhiteSpace(NombreCatalogo))
                filtros.Add("nombre_catalogo", NombreCatalogo.Trim());
        }

        if (Categoria != null)
        {
            // Rutinas is saved as the pair "rutinaria" = true plus the Preventivo category Id.
            // CargarFiltros turns that pair back into the Rutinas entry.
            if (Rutinas.Id.Equals(Categoria.Id))
            {
                filtros.Add("rutinaria", true);
                filtros.Add("categoria_solicitud", Nucleo.Modelo.ot2.Categoria.Preventivo.Id);
            }
            else
            {
                filtros.Add("categoria_solicitud", Categoria.Id);
            }
        }

        if (!String.IsNullOrWhiteSpace(IdOT))
            filtros.Add("id_ot", IdOT.Trim());

        if (SolicitudTipo != null)
            filtros.Add("tipo_ot", SolicitudTipo.Id);

        if (!String.IsNullOrWhiteSpace(AsuntoObservaciones))
            filtros.Add("asunto_observaciones", AsuntoObservaciones.Trim());

        if (!String.IsNullOrWhiteSpace(ComentarioTecnico))
            filtros.Add("comentario_tecnico", ComentarioTecnico.Trim());

        if (EstadoOT != null)
        {
            string valorFiltroEstadoOT;
            // The grouped entries in ListaEstadoOTs are these same static instances, so a grouped
            // choice matches here and is saved as its string. Any other state is saved as its Id
            // text; for example, Id 5 becomes "5".
            if (EnCurso.Equals(EstadoOT))
            {
                valorFiltroEstadoOT = valor_estado_agrupado_en_curso;
            }
            else if (PendienteCerrar.Equals(EstadoOT))
            {
                valorFiltroEstadoOT = valor_estado_agrupado_pendientes_cerrar;
            }
            else
            {
                valorFiltroEstadoOT = EstadoOT.Id.ToString();
            }
            filtros.Add("estado_ot", valorFiltroEstadoOT);
        }

        if (Prioridad != null)
            filtros.Add("prioridad", Prioridad.Id);

        // The id is saved untrimmed whenever it is not null, while the reference is trimmed.
        if (IdEspacio != null)
            filtros.Add("id_espacio_zona", IdEspacio);

        if (ReferenciaEspacio != null)
            filtros.Add("nombre_referencia_espacio_zona", ReferenciaEspacio.Trim());

        // Stored as a boxed DateTime, which is what the casts in CargarFiltros expect.
        if (FechaInicioPrevistaIni != null)
            filtros.Add("fecha_prevista_desde", FechaInicioPrevistaIni);

        if (FechaInicioPrevistaFin != null)
            filtros.Add("fecha_prevista_hasta", FechaInicioPrevistaFin);

        if (!String.IsNullOrWhiteSpace(NombreServicioTipo))
            filtros.Add("nombre_tipo_servicio", NombreServicioTipo.Trim());

        if (!String.IsNullOrWhiteSpace(NombreGrupoTecnicos))
            filtros.Add("nombre_grupo_tecnicos", NombreGrupoTecnicos.Trim());

        if (!String.IsNullOrWhiteSpace(NombreFamilia))
            filtros.Add("nombre_familia", NombreFamilia.Trim());

        if (!String.IsNullOrWhiteSpace(NombreGama))
            filtros.Add("nombre_gama", NombreGama.Trim());

        // Checked only against null, not blank, because the setter already turned blank text into
        // null.
        if (Periodicidad != null)
            filtros.Add("perioricidad_gama", Periodicidad.Trim());

        if (IdObjeto != null)
            filtros.Add("id_objeto", IdObjeto.Trim());

        if (!String.IsNullOrWhiteSpace(ReferenciaObjeto))
            filtros.Add("referencia_nombre_objeto", ReferenciaObjeto.Trim());

        // The key is always added: true when the field is set, false otherwise.
        // CompruebaFiltrosPorDefecto therefore always finds it in dictionaries saved here.
        if (_Asignable != null)
            filtros.Add("asignable", Asignable);
        else
            filtros.Add("asignable", false);

        if (FechaPredefinida != null)
            filtros.Add("fecha_predefinida", FechaPredefinida.Id);

        // The sync flags are only written when true, because their fields hold true or null.
        if (_ErrorSinc != null) 
            filtros.Add("error_sinc", ErrorSinc);

        if(_PendienteSinc != null)
            filtros.Add("pendiente_sinc", PendienteSinc);

        // Replaces the stored filters before the alert flag is computed from the same dictionary.
        Filtros.Set(filtros);

        // The alert is shown only when the saved filters differ from the defaults, as judged by
        // CompruebaFiltrosPorDefecto with this popup's EsOnline.
        MarcarEmbudoAlerta((filtros.Count > 0 && !filtrosPorDefecto(filtros)));
    }

    //
    // Comando
    private void CerrarPopup()
    {
        // Closes without calling GuardarFiltros, so edits made in the popup are not stored.
        if (DisableClick())
        {
            try
            {
                BasePopup.PopPopup();
            }
            catch (Exception ex)
            {
                Log.e($"Error al cerrar el Popup.", ex);

                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Restablece los filtros de la vista a sus valores por defecto.
    /// </summary>
    private void EliminarFiltros()
    {
        // Resets the view to the state that CompruebaFiltrosPorDefecto treats as default. Nothing
        // is stored until Aplicar runs.
        Categoria = null;
        IdOT = null;
        SolicitudTipo = null;
        AsuntoObservaciones = null;
        ComentarioTecnico = null;
        // EnCurso is added every time ListaEstadoOTs is built, so First finds it. While the list
        // is still null, no state is selected.
        EstadoOT = ListaEstadoOTs?.First(estadoOT => estadoOT.Id.Equals(EnCurso.Id)); //Filtro de estado por defecto
        Prioridad = null;
        ReferenciaEspacio = null;
        NombreServicioTipo = null;
        UsuarioTecnicoAsignado = null;
        NombreGrupoTecnicos = null;
        NombreFamilia = null;
        NombreClasificacionFuncional = null;
        NombreGama = null;
        Periodicidad = null;
        NombreCatalogo = null;
        IdObjeto = null;
        ReferenciaObjeto = null;
        ErrorSinc = false;
        IdZona = null;
        ReferenciaZona = null;

        // The default space comes from the user's preference, which matches the space rule in
        // CompruebaFiltrosPorDefecto.
        if (Ajustes.Preferencias.InmuebleFiltroPorDefecto != null)
        {
            IdEspacio = Ajustes.Preferencias.InmuebleFiltroPorDefecto?.Id.ToString();
            ReferenciaEspacio = Ajustes.Preferencias.InmuebleFiltroPorDefecto?.NombreIdentificador;
        }
        else
        {
            IdEspacio = null;
            ReferenciaEspacio = null;
        }


        // Setting a matched option recomputes the range through the setter. If Find matches
        // nothing, the setter stores null and the dates are not touched.
        if (Ajustes.Preferencias.FechaVisualizacion != null)
        {
            this.FechaPredefinida = FechaPredefinida.ListaOpcionesFechasPredefinidas.Find(fechaPredefinida => fechaPredefinida.Id.ToString()
                .Equals(Ajustes.Preferencias.FechaVisualizacion.Id.ToString()));
        }
        else
        {
            // Clears the range, shows the pickers and resets FechaPredefinida. It has to run
            // before the preferred bounds below, or it would wipe them.
            FechaPredefinidaSeleccionada(null);

            if (Ajustes.Preferencias.FechaVisualizacionDesde != null)
            {
                FechaInicioPrevistaIni = Ajustes.Preferencias.FechaVisualizacionDesde;
            }
            else
            {
                FechaInicioPrevistaIni = null;
            }

            if (Ajustes.Preferencias.FechaVisualizacionHasta != null)
            {
                FechaInicioPrevistaFin = Ajustes.Preferencias.FechaVisualizacionHasta;
            }
            else
            {
                FechaInicioPrevistaFin = null;
            }
        }
        // True is kept, while false becomes null through the setter.
        Asignable = BuscadorOTs;
        ErrorSinc = null;
        // These two lines leave both sync flags null, so neither is saved until it is set again.
        PendienteSinc = null;
    }

    /// <summary>
    /// Método para identificar si se han realizado o no búsquedas por parte del usuario.
    /// </summary>
    /// <param name="filtros">El conjunto de filtros aplicados.</param>
    /// <returns>True o False</returns>
    public static bool filtrosPorDefecto(Dictionary<string, object> filtros, bool esOnline = false)
    {
        // Static entry point for callers that only hold a dictionary. esOnline defaults to false,
        // which skips the "asignable" check.
        return CompruebaFiltrosPorDefecto(filtros, esOnline);
    }
    /// <summary>
    /// Instance overload that passes this popup's EsOnline. GuardarFiltros uses this one.
    /// </summary>
    private bool filtrosPorDefecto(Dictionary<string, object> filtros) => CompruebaFiltrosPorDefecto(filtros,EsOnline!.Value);


    /// <summary>
    /// Comprueba si los filtros son los que aplicarían por defecto.
    /// </summary>
    /// <param name="filtros">Los filtros que el usuario puede elegir para buscar las OTs.</param>
    /// <returns>Si los filtros son los que se aplican por defecto devuelve true en caso contrario false.</returns>
    public static bool CompruebaFiltrosPorDefecto(Dictionary<string, object> filtros, bool esOnline)
    {
        // Returns false at the first sign of a chosen filter and true only when every check
        // passes. Most keys count as non-default whenever present with a non-null value. The
        // exceptions are the state, space, date and "asignable" entries, which are compared with
        // specific values or with the preferences.
        if (filtros.TryGetValue("categoria_solicitud", out object categoriaSolicitud) && categoriaSolicitud != null)
            return false;

        if (filtros.TryGetValue("id_ot", out object idOT) && idOT != null)
            return false;

        if (filtros.TryGetValue("tipo_ot", out object tipoOT) && tipoOT != null)
            return false;

        if (filtros.TryGetValue("asunto_observaciones", out object asuntoObservaciones) && asuntoObservaciones != null)
            return false;

        if (filtros.TryGetValue("comentario_tecnico", out object comentarioTecnico) && comentarioTecnico != null)
            return false;

        // The stored state is a string, so Equals compares text. "1,2,3" counts as default, and
        // any other value, such as "4,8", does not.
        if (filtros.TryGetValue("estado_ot", out object estadoOT) && estadoOT != null)
        {
            if (!estadoOT.Equals(valor_estado_agrupado_en_curso))
            {
                return false;
            }
        }

        if (filtros.TryGetValue("prioridad", out object prioridad) && prioridad != null)
            return false;

        // With no preferred space, any stored space makes the filters non-default. With a
        // preference, both the id and the reference must be present and equal to it.
        if (Ajustes.Preferencias.InmuebleFiltroPorDefecto == null)
        {
            if (filtros.TryGetValue("id_espacio_zona", out object idEspacioZona) && idEspacioZona != null)
                return false;

            if (filtros.TryGetValue("nombre_referencia_espacio_zona", out object nombreReferenciaEspacioZona) && nombreReferenciaEspacioZona != null)
                return false;
        }
        else
        {
            // Ids are compared as text. For example, a stored "12" matches a preference whose Id
            // is 12.
            if (filtros.TryGetValue("id_espacio_zona", out object idEspacioZona))
            {
                if (idEspacioZona == null || !idEspacioZona.ToString().Equals(Ajustes.Preferencias.InmuebleFiltroPorDefecto.Id.ToString()))
                    return false;
            }
            else
            {
                return false;
            }

            if (filtros.TryGetValue("nombre_referencia_espacio_zona", out object nombreReferenciaEspacioZona))
            {
                // The reference is compared with the preference's NombreIdentificador by object
                // Equals.
                if (nombreReferenciaEspacioZona == null || !nombreReferenciaEspacioZona.Equals(Ajustes.Preferencias.InmuebleFiltroPorDefecto.NombreIdentificador))
                    return false;
            }
            else
            {
                return false;
            }
        }

        if (filtros.TryGetValue("nombre_tipo_servicio", out object nombreTipoServicio) && nombreTipoServicio != null)
            return false;

        if (filtros.TryGetValue("usuario_tecnico_asignado", out object tecnico) && tecnico != null)
            return false;

        if (filtros.TryGetValue("nombre_grupo_tecnicos", out object nombreGrupoTecnicos) && nombreGrupoTecnicos != null)
            return false;

        if (filtros.TryGetValue("nombre_familia", out object nombreFamilia) && nombreFamilia != null)
            return false;

        if (filtros.TryGetValue("nombre_dependencia_funcional", out object nombreDependenciaFuncional) && nombreDependenciaFuncional != null)
            return false;

        if (filtros.TryGetValue("nombre_gama", out object familiaNombre) && familiaNombre != null)
            return false;

        if (filtros.TryGetValue("perioricidad_gama", out object tiempoFrecuencia) && tiempoFrecuencia != null)
            return false;

        if (filtros.TryGetValue("nombre_catalogo", out object catalogo) && catalogo != null)
            return false;

        if (filtros.TryGetValue("referencia_nombre_objeto", out object nombreReferenciaObjeto) && nombreReferenciaObjeto != null)
            return false;

        if (filtros.TryGetValue("error_sinc", out object errorSinc) && errorSinc != null)
            return false;

        if (filtros.TryGetValue("pendiente_sinc", out object pendienteSinc) && pendienteSinc != null)
            return false;

        if (filtros.TryGetValue("id_objeto", out object idObjeto) && idObjeto != null)
            return false;

        if (filtros.TryGetValue("id_zona", out object idZona) && idZona != null)
            return false;
        if (filtros.TryGetValue("nombre_referencia_zona", out object nombreReferenciaZona) && nombreReferenciaZona != null)
            return false;

        // The date option is default only when it matches FechaVisualizacion's Id as text, or when
        // neither the key nor the preference is present.
        if (filtros.TryGetValue("fecha_predefinida", out object valorFechaPredefinida))
        {
            //Visual del filtro, aquí en memoria tenemos guardado un valor significativo pero 
            //en la vista pueden ser vacíos debido a la dependencia de filtros predefinidos.
            if (valorFechaPredefinida == null && Ajustes.Preferencias.FechaVisualizacion != null)
            {
                return false;
            }
            else if (valorFechaPredefinida != null && Ajustes.Preferencias.FechaVisualizacion == null)
            {
                return false;
            }
            else if (valorFechaPredefinida != null && Ajustes.Preferencias.FechaVisualizacion != null)
            {
                if (!valorFechaPredefinida.ToString().Equals(Ajustes.Preferencias.FechaVisualizacion.Id.ToString()))
                    return false;
            }
        }
        else
        {
            if (Ajustes.Preferencias.FechaVisualizacion != null)
                return false;
        }

        // An explicit lower bound must equal the preferred one. A missing bound is default when a
        // date option key is present, because that option supplies the range.
        if (filtros.TryGetValue("fecha_prevista_desde", out object fechaVisualizacionDesde))
        {
            //Visual del filtro, aquí en memoria tenemos guardado un valor significativo pero 
            //en la vista pueden ser vacíos debido a la dependencia de filtros predefinidos.
            if (fechaVisualizacionDesde == null && Ajustes.Preferencias.FechaVisualizacionDesde != null)
            {
                return false;
            }
            else if (fechaVisualizacionDesde != null && Ajustes.Preferencias.FechaVisualizacionDesde is null)
            {
                return false;
            }
            else if (fechaVisualizacionDesde != null && Ajustes.Preferencias.FechaVisualizacionDesde is not null)
            {
                if (!fechaVisualizacionDesde.Equals(Ajustes.Preferencias.FechaVisualizacionDesde))
                    return false;
            }
        }
        else
        {
            // Without a date option, a missing lower bound is default only when the preference has
            // no lower bound either.
            if (!filtros.TryGetValue("fecha_predefinida", out _))
            {
                if (Ajustes.Preferencias.FechaVisualizacionDesde is not null)
                {
                    return false;
                }
            }
        }

        // Same rules as the lower bound, applied to the upper bound and FechaVisualizacionHasta.
        if (filtros.TryGetValue("fecha_prevista_hasta", out object fechaVisualizacionHasta))
        {
            //Visual del filtro, aquí en memoria tenemos guardado un valor significativo pero 
            //en la vista pueden ser vacíos debido a la dependencia de filtros predefinidos.
            if (fechaVisualizacionHasta == null && Ajustes.Preferencias.FechaVisualizacionHasta != null)
            {
                return false;
            }
            else if (fechaVisualizacionHasta != null && Ajustes.Preferencias.FechaVisualizacionHasta is null)
            {
                return false;
            }
            else if (fechaVisualizacionHasta != null && Ajustes.Preferencias.FechaVisualizacionHasta is not null)
            {
                if (!fechaVisualizacionHasta.Equals(Ajustes.Preferencias.FechaVisualizacionHasta))
                    return false;
            }
        }
        else
        {
            if (!filtros.TryGetValue("fecha_predefinida", out _))
            {
                if (Ajustes.Preferencias.FechaVisualizacionHasta is not null)
                {
                    return false;
                }
            }
        }
        // Only matters when online: a stored false or a missing key then counts as non-default.
        // Offline, either value passes.
        if (filtros.TryGetValue("asignable", out object asignable))
        {
            if (!(bool)asignable && esOnline)
                return false;
        }
        else
        {
            if (esOnline)
                return false;
        }

        // Reached only when no check above found a difference.
        return true;
    }

    /// <summary>
    /// Método que controla cuando se selecciona o deselecciona un filtro de fechas predefinido.
    /// </summary>
    /// <param name="idFechaPredefinida">El valor del tipo de fecha predefinido.</param>
    private void FechaPredefinidaSeleccionada(int? idFechaPredefinida)
    {
        // Options 1 to 4 fill both bounds and lock the pickers. Option 0 and any other value,
        // including null, clear the range and unlock them.
        switch (idFechaPredefinida)
        {
            //Pendientes
            case 1:
                MostrarPickerFecha = false;

                FechaInicioPrevistaIni = null;
                // No lower bound. The upper bound is FinDelDia applied to yesterday, so with today
                // on the 10th it is built from the 9th.
                FechaInicioPrevistaFin = Nucleo.Utilidades.UtilidadesFecha.FinDelDia(DateTime.Today.AddDays(-1));

                break;

            //Hoy
            case 2:
                MostrarPickerFecha = false;

                // Both bounds are built from today, through InicioDelDia and FinDelDia.
                FechaInicioPrevistaIni = Nucleo.Utilidades.UtilidadesFecha.InicioDelDia(DateTime.Today);
                FechaInicioPrevistaFin = Nucleo.Utilidades.UtilidadesFecha.FinDelDia(DateTime.Today);

                break;

            //Esta semana
            case 3:
                MostrarPickerFecha = false;

                // Bounds come from InicioDeSemana and FinDeSemana for today.
                FechaInicioPrevistaIni = Nucleo.Utilidades.UtilidadesFecha.InicioDeSemana(DateTime.Today);
                FechaInicioPrevistaFin = Nucleo.Utilidades.UtilidadesFecha.FinDeSemana(DateTime.Today);

                break;

            //Este mes
            case 4:
                MostrarPickerFecha = false;

                FechaInicioPrevistaIni = Nucleo.Utilidades.UtilidadesFecha.InicioDeMes(DateTime.Today);
                FechaInicioPrevistaFin = Nucleo.Utilidades.UtilidadesFecha.FinDeMes(DateTime.Today);

                break;

            //Todas (sin filtros) o sin selección
            case 0:
            // The default branch also covers null, which EliminarFiltros passes to reset the
            // range.
            default:
                FechaInicioPrevistaIni = null;
                FechaInicioPrevistaFin = null;

                MostrarPickerFecha = true;

                // The setter only stores this null and does not call back into this method, so
                // there is no loop.
                FechaPredefinida = null;

                break;
        }

        // Raised after every branch, so the "Otros" expander re-measures once the pickers have
        // been shown or hidden.
        ForceUpdateSizeEventExpanderOtros?.Invoke(this, EventArgs.Empty);
    }
}
