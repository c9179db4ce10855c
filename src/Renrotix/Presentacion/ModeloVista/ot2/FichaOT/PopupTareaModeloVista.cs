/*
 * Backs a popup that adds, edits or deletes one task of the work order shown by a
 * FichaOTModeloVista, and binds every form field and picker list. The first constructor is used
 * for a new task and has no InterfazTarea; the second edits an existing row. Both store the
 * caller's rule flags and then start loading. Picker lists are read from local tables and each
 * gets a blank first entry. Assigning a simple data type or a data type through its property
 * reloads the dependent list and changes which value field shows. On Aplicar or Alta,
 * ComprobarDatosFicha validates the form; then ModificarTarea or AltaTarea writes the values into
 * an OTTarea, marks the sheet's tasks modified and reorders them before the popup closes.
 */
using Controls.UserDialogs.Maui;
using RenleZa.Nucleo.Elementos;
using System;
using RenleZa.Recursos.Diccionario;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos;
using RenleZa.Presentacion.Vista.Elemento;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Modelo;
using System.Collections.ObjectModel;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Negocio.Servicio;
using System.Linq.Expressions;
using System.Reactive.Linq;
using SQLite;
using Microsoft.Maui.Devices;
using RenleZa.Nucleo;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT;

/// <summary>
/// Every bindable property below stores its value through the inherited SetValue. The click guard
/// used by the handlers (DisableClick and EnableClick) comes from BaseModeloVista too.
/// </summary>
public class PopupTareaModeloVista : BaseModeloVista
{
    #region Visiblidad Campos
    /// <summary>
    /// Starts true, so the simple-type picker shows until CargarTarea finds a task with no simple
    /// type. Its getter also requires the feature token.
    /// </summary>
    private bool _MostrarCampoTipoDatoSencillo = true;
    #endregion

    #region VALORES FICHA     
    // Estado de la ventana
    private OperacionFicha _Operacion;
    /// <summary>
    /// Set once by whichever constructor built the popup.
    /// </summary>
    public OperacionFicha Operacion
    {
        get { return _Operacion; }
        set { SetValue(ref _Operacion, value); }
    }

    private string _Titulo;
    public string Titulo
    {
        get { return _Titulo; }
        set { SetValue(ref _Titulo, value); }
    }

    /// <summary>
    /// Copied from the loaded task and written back on save. For a new task it goes as is into the
    /// new OTTarea.
    /// </summary>
    private long? _Id;
    public long? Id
    {
        get { return _Id; }
        set { SetValue(ref _Id, value); }
    }

    private string _Nombre;
    public string Nombre
    {
        get { return _Nombre; }
        set { SetValue(ref _Nombre, value); }
    }

    private double? _ValorLectura;
    public double? ValorLectura
    {
        get { return _ValorLectura; }
        set 
        { 
            // The value is compared with the current minimum and maximum, so those bounds must be
            // set first, as CargarTarea does. Example: with minimum 5, a reading of 3 on a row
            // that requires a reading copies ObservacionesObligadas into
            // ObligarCampoObservaciones. Comparing against a null bound gives false, so a missing
            // bound never triggers this.
            if ((InterfazTarea != null && InterfazTarea.RequiereLectura && value < ValorLecturaMinimo && value.HasValue) || (value > ValorLecturaMaximo && value.HasValue))
                ObligarCampoObservaciones = ObservacionesObligadas;
          
            SetValue(ref _ValorLectura, value); 
        }
    }

    private string _ValorTexto;
    public string ValorTexto
    {
        get { return _ValorTexto; }
        set { SetValue(ref _ValorTexto, value); }
    }

    /// <summary>
    /// Holds the text of the chosen entry in ListaValoresBooleanos (translated yes, translated no,
    /// or the blank entry), not the stored "S" or "N" code.
    /// </summary>
    private string _ValorBooleano;
    public string ValorBooleano
    {
        get { return _ValorBooleano; }
        set { SetValue(ref _ValorBooleano, value); }
    }

    private DateTime? _ValorFecha;
    public DateTime? ValorFecha
    {
        get { return _ValorFecha; }
        set { SetValue(ref _ValorFecha, value); }
    }

    private ValorTipoDato _ValorTipoDatoEnumerado;
    public ValorTipoDato ValorTipoDatoEnumerado
    {
        get { return _ValorTipoDatoEnumerado; }
        set { SetValue(ref _ValorTipoDatoEnumerado, value); }
    }


    private string _UnidadMedida;
    public string UnidadMedida
    {
        get { return _UnidadMedida; }
        set { SetValue(ref _UnidadMedida, value); }
    }

    /// <summary>
    /// Limits read from the task. VisibilidadFichaOTTarea shows each limit only when it has a
    /// value, and the range checks treat a null limit as never crossed.
    /// </summary>
    private double? _ValorLecturaMinimo;
    public double? ValorLecturaMinimo
    {
        get { return _ValorLecturaMinimo; }
        set { SetValue(ref _ValorLecturaMinimo, value); }
    }

    private double? _ValorLecturaMaximo;
    public double? ValorLecturaMaximo
    {
        get { return _ValorLecturaMaximo; }
        set { SetValue(ref _ValorLecturaMaximo, value); }
    }

    private bool _Realizada;
    public bool Realizada
    {
        get { return _Realizada; }
        set { SetValue(ref _Realizada, value); }
    }

    private int? _Orden;
    public int? Orden
    {
        get { return _Orden; }
        set { SetValue(ref _Orden, value); }
    }

    private TareaRealizacion _TareaRealizacion;
    public TareaRealizacion TareaRealizacion
    {
        get { return _TareaRealizacion; }
        set
        { 
            // When the sheet enables the incorrect-state rule, choosing a state whose Correcto is
            // false makes observations required. This setter does not clear that flag again if a
            // correct state is chosen later.
            if (ObligarCampoObservacionesEstadoIncorrecto && value != null && !value.Correcto)
                ObligarCampoObservaciones = true;
            
            SetValue(ref _TareaRealizacion, value); 
        }
    }

    private TipoDatoSencillo _TipoDatoSencillo;
    public TipoDatoSencillo TipoDatoSencillo
    {
        get { return _TipoDatoSencillo; }
        set 
        {
            // A non-null simple type reloads ListaTiposDato filtered by its Id and switches the
            // visible value field. The load is started here but not awaited, which is why
            // CargarTarea awaits the same load again before reading ListaTiposDato.
            if (value != null)
            {
                CargarValoresListaTiposDatoEnumerados(value.Id);
                VisibilidadCamposValor(value.Id);
            }
            SetValue(ref _TipoDatoSencillo, value); 
        }
    }

    private TipoDato _TipoDato;
    public TipoDato TipoDato
    {
        get { return _TipoDato; }
        set 
        {
            // Choosing a data type reloads ListaValoresTipoDatoEnumerados with only the values
            // that belong to that type.
            if (value != null)
                CargarValoresListaValorTipoDato(value.Id);
            
            SetValue(ref _TipoDato, value); 
        }
    }

    private ObservableCollection<TareaRealizacion> _ListaTareasRealizacion;
    public ObservableCollection<TareaRealizacion> ListaTareasRealizacion
    {
        get { return _ListaTareasRealizacion; }
        set { SetValue(ref _ListaTareasRealizacion, value); }
    }

    private ObservableCollection<TipoDatoSencillo> _ListaTiposDatoSencillos;
    public ObservableCollection<TipoDatoSencillo> ListaTiposDatoSencillos
    {
        get { return _ListaTiposDatoSencillos; }
        set { SetValue(ref _ListaTiposDatoSencillos, value); }
    }

    private ObservableCollection<TipoDato> _ListaTiposDato;
    public ObservableCollection<TipoDato> ListaTiposDato
    {
        get { return _ListaTiposDato; }
        set { SetValue(ref _ListaTiposDato, value); }
    }

    private ObservableCollection<ValorTipoDato> _ListaValoresTipoDatoEnumerados;
    public ObservableCollection<ValorTipoDato> ListaValoresTipoDatoEnumerados
    {
        get { return _ListaValoresTipoDatoEnumerados; }
        set { SetValue(ref _ListaValoresTipoDatoEnumerados, value); }
    }

    /// <summary>
    /// Filled by CargarValoresListaValoresBooleanos with a blank " " entry followed by the
    /// translated yes and no.
    /// </summary>
    private ObservableCollection<string> _ListaValoresBooleanos;
    public ObservableCollection<string> ListaValoresBooleanos
    {
        get { return _ListaValoresBooleanos; }
        set { SetValue(ref _ListaValoresBooleanos, value); }
    }

    private string _Elemento;
    public string  Elemento
    {
        get { return _Elemento; }
        set { SetValue(ref _Elemento, value); }
    }

    private string _Observaciones;
    public string Observaciones
    {
        get { return _Observaciones; }
        set { SetValue(ref _Observaciones, value); }
    }

    /// <summary>
    /// Copied from the sheet when the popup is built.
    /// </summary>
    private bool _EnLocal;
    public bool EnLocal
    {
        get { return _EnLocal; }
        set { SetValue(ref _EnLocal, value); }
    }
    /// <summary>
    /// Raised by the ValorLectura and TareaRealizacion setters so the view can mark observations as
    /// required.
    /// </summary>
    private bool _ObligarCampoObservaciones;
    public bool ObligarCampoObservaciones
    {
        get { return _ObligarCampoObservaciones; }
        set { SetValue(ref _ObligarCampoObservaciones, value); }
    }

    /// <summary>
    /// Nullable so the permission check runs only once; null means the value has not been computed
    /// yet.
    /// </summary>
    private bool? _MostrarBotonCrearSolicitud;
    public bool MostrarBotonCrearSolicitud
    {
        get
        {
            // The first read combines the user's create-request action with whether a request
            // service type is configured, then caches the result. If CargarTarea has already
            // forced the value to false through the setter, this computation is skipped.
            if (!_MostrarBotonCrearSolicitud.HasValue)
            {
                bool mostrarBotonCrearSolicitud = UtilidadesSeguridad.UsuarioTieneAccion(Constantes.ACCION_APP_OT_2_CREAR_SOLICITUD_DE_TAREA)
                    && Ajustes.IdServicioTipoSolicitudDeOT.HasValue;
                _MostrarBotonCrearSolicitud = mostrarBotonCrearSolicitud;
                return mostrarBotonCrearSolicitud;
            }
            else
            {
                return _MostrarBotonCrearSolicitud.Value;
            }
        }
        set { SetValue(ref _MostrarBotonCrearSolicitud, value); }
    }

    /// <summary>
    /// Set by the caller. CrearSolicitudDeTarea refuses to create a request while this is true.
    /// </summary>
    private bool _OtPendienteSincronizar;
    public bool OtPendienteSincronizar
    {
        get { return _OtPendienteSincronizar; }
        set { SetValue(ref _OtPendienteSincronizar, value); }
    }
    #endregion

    #region VISIBILIDAD CAMPOS
    private bool _MostrarValorLecturaMinimo;
    public bool MostrarValorLecturaMinimo
    {
        get { return _MostrarValorLecturaMinimo; }
        set { SetValue(ref _MostrarValorLecturaMinimo, value); }
    }

    private bool _MostrarValorLecturaMaximo;
    public bool MostrarValorLecturaMaximo
    {
        get { return _MostrarValorLecturaMaximo; }
        set { SetValue(ref _MostrarValorLecturaMaximo, value); }
    }

    private bool _MostrarValorLectura;
    public bool MostrarValorLectura
    {
        get { return _MostrarValorLectura; }
        set { SetValue(ref _MostrarValorLectura, value); }
    }

    /// <summary>
    /// This getter, like the other field getters below that read the token, ANDs the stored flag
    /// with the task data type feature token. Without that token the field stays hidden whatever
    /// the flag says.
    /// </summary>
    public bool MostrarCampoTipoDatoSencillo
    {
        get { return _MostrarCampoTipoDatoSencillo && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS); }
        set { SetValue(ref _MostrarCampoTipoDatoSencillo, value); }
    }

    private bool _MostrarCampoTipoDatoEnumerado;
    public bool MostrarCampoTipoDatoEnumerado
    {
        get { return _MostrarCampoTipoDatoEnumerado && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS); }
        set { SetValue(ref _MostrarCampoTipoDatoEnumerado, value); }
    }

    private bool _MostrarCampoValorEnumerado;
    public bool MostrarCampoValorEnumerado
    {
        get { return _MostrarCampoValorEnumerado && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS); }
        set { SetValue(ref _MostrarCampoValorEnumerado, value); }
    }

    private bool _MostrarCampoValorBooleano;
    public bool MostrarCampoValorBooleano
    {
        get { return _MostrarCampoValorBooleano && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS); }
        set { SetValue(ref _MostrarCampoValorBooleano, value); }
    }

    private bool _MostrarCampoValorFecha;
    public bool MostrarCampoValorFecha
    {
        get { return _MostrarCampoValorFecha && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS); }
        set { SetValue(ref _MostrarCampoValorFecha, value); }
    }

    private bool _MostrarCampoValorTexto;
    public bool MostrarCampoValorTexto
    {
        get { return _MostrarCampoValorTexto && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS); }
        set { SetValue(ref _MostrarCampoValorTexto, value); }
    }
    #endregion

    #region COMMANDS
    /// <summary>
    /// Each getter builds a new command every time it is read, wrapping the matching private
    /// method.
    /// </summary>
    public ICommand CommandAplicar { get { return new Command(Aplicar); } }
    public ICommand CommandAlta { get { return new Command(Alta); } }
    public ICommand CommandCancelar { get { return new Command(Cancelar); } }
    public IAsyncCommand CommandEliminar { get { return new AsyncCommand(Eliminar); } }
    public ICommand CommandEliminarValorFecha { get { return new Command(EliminarValorFecha); } }

    public IAsyncCommand CommandCrearSolicitudDeTarea { get { return new AsyncCommand(CrearSolicitudDeTarea); } }
    #endregion
    #region VARIABLES

    /// <summary>
    /// The owning work order sheet. The popup reads its Id, IdEspacio, comments and OT, and changes
    /// its Tareas collection.
    /// </summary>
    private readonly FichaOTModeloVista FichaOTModeloVista;
    /// <summary>
    /// These read-only rule flags come from the caller. AltaTarea passes them unchanged to the
    /// InterfazTarea it creates, so a new row follows the same rules.
    /// </summary>
    private readonly bool EstadoRealizacionObligatorio;
    private readonly bool ObligarCampoObservacionesEstadoIncorrecto;
    private readonly bool ValorLecturaObligatorio;
    private readonly bool ObservacionesObligadas;
    private readonly bool ObservacionesTareaObligadas;
    /// <summary>
    /// Realization state Id to preselect; -1 means there is no default (see
    /// CargarTareaRealizacionDefecto).
    /// </summary>
    private readonly long IdEstadoRealizacionDefecto;
    /// <summary>
    /// The row being edited. It is null when the creation constructor built the popup, which
    /// ComprobarDatosFicha and the ValorLectura setter check for.
    /// </summary>
    private readonly InterfazTarea InterfazTarea;

    public int MaximoCaracteresObservaciones { get; set; } = 2000;
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor for adding a task: uses the creation title and leaves InterfazTarea null.
    /// </summary>
    public PopupTareaModeloVista(FichaOTModeloVista fichaOTModeloVista, OperacionFicha operacion, bool otPendienteSincronizar, bool estadoRealizacionObligatorio, bool valorLecturaObligatorio, bool observacionesObligadas, long idEstadoRealizacionDefecto, bool obligarCampoObservacionesEstadoIncorrecto, bool observacionesTareaObligadas)
    {
        this.FichaOTModeloVista = fichaOTModeloVista;
        this.EnLocal = FichaOTModeloVista.EnLocal;
        this.Operacion = operacion;
        this.OtPendienteSincronizar = otPendienteSincronizar;
        this.Titulo = Traductor.Traducir("popupTarea.tituloAlta");
        this.EstadoRealizacionObligatorio = estadoRealizacionObligatorio;
        this.ObligarCampoObservacionesEstadoIncorrecto = obligarCampoObservacionesEstadoIncorrecto;
        this.ValorLecturaObligatorio = valorLecturaObligatorio; 
        this.ObservacionesObligadas = observacionesObligadas;
        this.IdEstadoRealizacionDefecto = idEstadoRealizacionDefecto;
        this.ObservacionesTareaObligadas = observacionesTareaObligadas;
        // A constructor cannot await, so loading is only started here and the constructor returns
        // before the lists are filled.
        LoadDataAsync();
    }

    /// <summary>
    /// Constructor for editing an existing row. The row is kept in InterfazTarea for loading,
    /// saving, deleting and creating a request.
    /// </summary>
    public PopupTareaModeloVista(InterfazTarea interfazTarea, FichaOTModeloVista fichaOTModeloVista, OperacionFicha operacion, bool otPendienteSincronizar, bool estadoRealizacionObligatorio, bool valorLecturaObligatorio, bool observacionesObligadas, long idEstadoRealizacionDefecto, bool obligarCampoObservacionesEstadoIncorrecto, bool observacionesTareaObligadas)
    {
        this.InterfazTarea = interfazTarea;

        this.FichaOTModeloVista = fichaOTModeloVista;
        this.EnLocal = FichaOTModeloVista.EnLocal;
        this.Operacion = operacion;
        this.OtPendienteSincronizar = otPendienteSincronizar;
        this.Titulo = Traductor.Traducir("popupTarea.titulo");
        this.EstadoRealizacionObligatorio = estadoRealizacionObligatorio;
        this.ObligarCampoObservacionesEstadoIncorrecto = obligarCampoObservacionesEstadoIncorrecto;
        this.ValorLecturaObligatorio = valorLecturaObligatorio;
        this.ObservacionesObligadas = observacionesObligadas;   
        this.IdEstadoRealizacionDefecto = idEstadoRealizacionDefecto;
        this.ObservacionesTareaObligadas = observacionesTareaObligadas;
        LoadDataAsync();
    }
    #endregion

    #region Métodos Privados
    /// <summary>
    /// With the feature token, the reading field shows only for simple type 2; without the token it
    /// always shows. The minimum and maximum each show whenever they hold a value.
    /// </summary>
    private void VisibilidadFichaOTTarea()
    {
        if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS))
        {
            long valorDeTexto = 2;
            // The constant is compared with a nullable Id, so a null TipoDatoSencillo or a null Id
            // gives false and hides the reading.
            MostrarValorLectura = valorDeTexto.Equals(TipoDatoSencillo?.Id);
            MostrarValorLecturaMinimo = ValorLecturaMinimo != null ? true : false;
            MostrarValorLecturaMaximo = ValorLecturaMaximo != null ? true : false;
        }
        else
        {
            MostrarValorLectura = true;
            MostrarValorLecturaMinimo = ValorLecturaMinimo != null ? true : false;
            MostrarValorLecturaMaximo = ValorLecturaMaximo != null ? true : false;
        }
    }

    /// <summary>
    /// Save handler for an existing row. DisableClick ignores repeated taps, and EnableClick in
    /// finally re-arms the button on every path. The popup closes only when validation passes and
    /// the change has been written, so a failed check leaves the user's input on screen.
    /// </summary>
    private void Aplicar()
    {
        if (DisableClick())
        {
            try
            {
                if (ComprobarDatosFicha())
                {
                    ModificarTarea();
                    BasePopup.PopPopup(null);
                }
            }
            catch (Exception e)
            {
                Log.e("Error al aplicar popupTareaVista.", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Same flow as Aplicar, except that AltaTarea builds a new task instead of changing an
    /// existing one.
    /// </summary>
    private void Alta()
    {
        if (DisableClick())
        {
            try
            {
                if (ComprobarDatosFicha())
                {
                    AltaTarea();
                    BasePopup.PopPopup(null);
                }
            }
            catch (Exception e)
            {
                Log.e("Error al aplicar popupTareaVista.", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Closes the popup without writing anything, so values typed into the form are dropped.
    /// </summary>
    private void Cancelar()
    {
        if (DisableClick())
        {
            try
            {
                BasePopup.PopPopup(null);
            }
            catch (Exception e)
            {
                Log.e("Error al cerrar el Popup.", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Asks for confirmation before removing the row. Answering cancel leaves the popup open and
    /// the task untouched.
    /// </summary>
    private async Task Eliminar()
    {
        if (DisableClick())
        {
            try
            {
                if (await PreguntaEliminarTarea())
                {
                    EliminarTarea();
                    BasePopup.PopPopup(null);
                }
            }
            catch (Exception e)
            {
                Log.e("Error al eliminar popupTareaVista.", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Creates a service request on the server from the edited task. It stops with a toast if the
    /// server cannot be reached, stops silently if the user declines, and throws if the row or its
    /// work order still has unsynchronised changes.
    /// </summary>
    private async Task CrearSolicitudDeTarea()
    {
        if (!await UtilidadesServicioWeb.HayConexionServidor())
        {
            UtilidadesDialogos.Toast(Traductor.Traducir("general.noConexion"));
            return;
        }

        if (!await UtilidadesDialogos.Pregunta(Traductor.Traducir("popupTarea.mensajeCrearSolicitudDeTarea"),
               Traductor.Traducir("popupTarea.tituloCrearSolicitudDeTarea")))
        {
            return;
        }

        if (InterfazTarea.PendienteSinc || OtPendienteSincronizar)
        {
            throw new ElneTia(Traductor.Traducir("popupTarea.error.otNoSincronizada"));
        }

        long? idSolicitudCreada = null;

        // The loading overlay is disposed on both the success and the failure path, before any
        // alert appears.
        IHudDialog dialog = UserDialogs.Instance.Loading(Traductor.Traducir("popupTarea.creandoSolicitudDeTarea"), null, true, MaskType.Black);
        try
        {
            ServicioGenericos servicioGenericos = new();
            ServicioSolicitud servicioSolicitud = new();

            // The description joins the task name, the technician comments when present, and a
            // translated text carrying this task Id and the sheet Id. Example: name "Revisar
            // bomba" with no comments gives "Revisar bomba\n" followed by that text, because
            // concatenating null adds nothing.
            long? idTarea = InterfazTarea.Id;

            // Create the new 'Solicitud'
            Solicitud solicitud = new()
            {
                Servicio = new TipoServicio(Ajustes.IdServicioTipoSolicitudDeOT),
                IdTarea = idTarea,
                IdEspacio = FichaOTModeloVista.IdEspacio,
                Asunto = Nombre,
                Descripcion = Nombre + "\n"
                                        + (FichaOTModeloVista.ComentariosTecnico != null ? FichaOTModeloVista.ComentariosTecnico + "\n" : null)
                                        + Traductor.Traducir("popupTarea.textoCrearSolicitudDeTarea", [Id.ToString(), FichaOTModeloVista.Id.ToString()])
            };

            // Insert the new 'Solicitud' into the server
            idSolicitudCreada = await servicioSolicitud.AltaSolicitudServidor(solicitud);
            dialog.Dispose();

            // Display a success message
            if (idSolicitudCreada != null)
            {
                // Only a non-null Id from the server produces the success alert; a null result
                // ends quietly.
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("popupTarea.solciitudDeTareaCreada", [idSolicitudCreada.ToString()]));
            }


        }
        catch (Exception e)
        {
            dialog.Dispose();
            // Any failure, including one from the server call, is handed to TratarExcepcionAsync
            // after the overlay closes.
            await TratarExcepcionAsync(e, "Error al crear una Solicitud de la Tarea de la OT.");
        }
    }

    /// <summary>
    /// Copies the edited task into the form, and the order of steps matters. The bounds are set
    /// before ValorLectura so its setter compares against this task's limits. Each lookup by Id
    /// needs its picker list already loaded, and because lookups use FirstOrDefault, an Id missing
    /// from the list leaves the field null.
    /// </summary>
    private async Task CargarTarea()
    {
        OTTarea tarea = InterfazTarea.GetOTTarea();

        // On a server version below the constant's version the request button is forced off. The
        // cached value then skips the permission check entirely.
        if (!UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
            MostrarBotonCrearSolicitud = false;

        Id = tarea.Id;
        Nombre = tarea.Nombre;
        UnidadMedida = tarea.UnidadMedida;
        ValorLecturaMinimo = tarea.ValorLecturaMinimo;
        ValorLecturaMaximo = tarea.ValorLecturaMaximo;
        ValorLectura = tarea.ValorLectura;

        Realizada = tarea.Realizada;

        if (tarea.TareaRealizacion != null)
        {
            // Takes the matching instance from ListaTareasRealizacion so the picker shows it as
            // selected. Assigning it also runs the TareaRealizacion setter, which may raise
            // ObligarCampoObservaciones.
            TareaRealizacion = ListaTareasRealizacion?.FirstOrDefault(tr => tr.Id.Equals(tarea.TareaRealizacion.Id));
        }

        if (UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS))
        {
            if (tarea.TipoDatoSencillo != null)
            {
                // Assigning here starts the dependent list load inside the setter. Awaiting the
                // same load again ensures ListaTiposDato is filled before TipoDato is looked up
                // below.
                TipoDatoSencillo = ListaTiposDatoSencillos?.FirstOrDefault(tds => tds.Id.Equals(tarea.TipoDatoSencillo.Id));
                await CargarValoresListaTiposDatoEnumerados(TipoDatoSencillo?.Id);

            }
            else
            {
                // A task with no simple type hides the simple-type picker.
                MostrarCampoTipoDatoSencillo = false;
            }


            if (tarea.TipoDato != null)
            {
                // Awaiting the value load ensures ListaValoresTipoDatoEnumerados is ready for the
                // type 5 lookup further down.
                TipoDato = ListaTiposDato?.FirstOrDefault(td => td.Id.Equals(tarea.TipoDato.Id));
                await CargarValoresListaValorTipoDato(TipoDato?.Id);

            }


            // A task with an empty Valor keeps the fields set above. A type 2 reading was already
            // copied before this block.
            if (TipoDatoSencillo != null && !string.IsNullOrEmpty(tarea.Valor))
            {
                // Each Id decodes Valor into its own field: 1 copies the text as is, 2 takes the
                // separate ValorLectura, 3 parses a date string, 4 maps "S" or "N" to the
                // translated entry, and 5 looks up the enumerated value by name.
                if (1L.Equals(TipoDatoSencillo.Id))
                {
                    ValorTexto = tarea.Valor;
                }
                if (2L.Equals(TipoDatoSencillo.Id))
                {
                    ValorLectura = tarea.ValorLectura;
                }
                if (3L.Equals(TipoDatoSencillo.Id))
                {
                    ValorFecha = UtilidadesFecha.ConvertirStringAFecha(tarea.Valor);
                }
                if (4L.Equals(TipoDatoSencillo.Id))
                {
                    // Any Valor other than "S" or "N" leaves ValorBooleano unset.
                    if ("S".Equals(tarea.Valor))
                    {
                        ValorBooleano = ListaValoresBooleanos.FirstOrDefault(valorBooleano => valorBooleano.Equals(Traductor.Traducir("general.si")));
                    }
                    else if ("N".Equals(tarea.Valor))
                    {
                        ValorBooleano = ListaValoresBooleanos.FirstOrDefault(valorBooleano => valorBooleano.Equals(Traductor.Traducir("general.no")));
                    }
                }
                if (5L.Equals(TipoDatoSencillo.Id))
                {
                    // This picks the value belonging to the task's data type whose name equals Valor.
                    ValorTipoDatoEnumerado = ListaValoresTipoDatoEnumerados.FirstOrDefault(valorTipoDato => valorTipoDato.IdTipoDato.Equals(TipoDato?.Id) && tarea.Valor.Equals(valorTipoDato.Nombre));
                }
            }
        }

        this.Elemento = tarea.Elemento;
        Orden = tarea.Orden;
        Observaciones = tarea.Observaciones;

        InterfazTarea.SetOTTarea(tarea);
    }

    // Cargar el Estado de realización por defecto.
    private void CargarTareaRealizacionDefecto()
    {
        // -1 marks "no default state". Otherwise the matching state from the loaded list is
        // preselected, or null if that Id is not in the list.
        if (this.IdEstadoRealizacionDefecto != -1)
            TareaRealizacion = ListaTareasRealizacion?.FirstOrDefault(tr => tr.Id.Equals(IdEstadoRealizacionDefecto));
    }

    // Autoinformar el campo Orden
    private void AutoInformarCampoOrden()
    {
        // Gives a new task an order 10 above the highest existing one, skipping tasks with no
        // order. With orders 10, 30 and null, the maximum is 30, so Orden becomes 40. With no
        // ordered tasks, Max over nullable ints returns null and Orden becomes 10.
        int? ordenMaximo = this.FichaOTModeloVista.InterfazOT.GetOT().OTTareas.Where(t => t.Orden != null).Max(t => t.Orden);
        if (ordenMaximo != null)
            Orden = ordenMaximo + 10;
        else
            Orden = 10;
    }

    // Obtiene el valor del formulario.
    private string ObtenerValorDeFicha()
    {
        // Returns the task value as a string for the selected simple type. Type 2, and the case of
        // no type, fall through to null because the reading is kept in ValorLectura instead.
        long valorDeTexto = 1;
        if (valorDeTexto.Equals(TipoDatoSencillo?.Id))
        {
            return ValorTexto;
        }

        valorDeTexto = 3;
        if (valorDeTexto.Equals(TipoDatoSencillo?.Id))
        {
            if (ValorFecha == null)
            {
                return null;
            }
            // Dates are written with the same UtilidadesFecha helper class that CargarTarea uses
            // to read them back.
            return UtilidadesFecha.ConvertirFechaAString(ValorFecha.Value);
        }

        valorDeTexto = 4;
        if (valorDeTexto.Equals(TipoDatoSencillo?.Id))
        {
            if (ValorBooleano == null)
            {
                return null;
            }
            // The translated text is turned back into "S" or "N". The blank " " entry matches
            // neither, so it reaches the final null return.
            if (ValorBooleano.Equals(Traductor.Traducir("general.si")))
            {
                return "S";
            }
            else if (ValorBooleano.Equals(Traductor.Traducir("general.no")))
            {
                return "N";
            }
        }

        valorDeTexto = 5;
        if (valorDeTexto.Equals(TipoDatoSencillo?.Id))
        {
            if (ValorTipoDatoEnumerado == null)
            {
                return null;
            }
            // The enumerated value is stored by its Nombre, which CargarTarea matches on when
            // reloading. The blank placeholder gives " ".
            return ValorTipoDatoEnumerado.Nombre;
        }
        return null;
    }
    #endregion

    #region Métodos listview
    /// <summary>
    /// Builds a new OTTarea from the form and marks it PendienteSinc. It wraps the task in an
    /// InterfazTarea with the sheet's rule flags, appends it to the sheet's Tareas, marks the tasks
    /// modified and reorders them before the toast.
    /// </summary>
    private void AltaTarea()
    {
        string valor = ObtenerValorDeFicha();

        // Creamos la tarea
        OTTarea tareaNueva = new()
        {
            Id = Id,
            IdOT = FichaOTModeloVista.Id,
            Nombre = Nombre,
            ValorLectura = ValorLectura,
            UnidadMedida = UnidadMedida,
            Valor = valor,
            ValorTipoDato = ValorTipoDatoEnumerado,
            ValorLecturaMinimo = ValorLecturaMinimo,
            ValorLecturaMaximo = ValorLecturaMaximo,
            Realizada = Realizada,
            TareaRealizacion = TareaRealizacion,
            Elemento = this.Elemento,
            Orden = Orden,
            Observaciones = Observaciones,
            PendienteSinc = true
        };

        // La añadimos a la interfaz de la OT
        FichaOTModeloVista.Tareas.Add(new InterfazTarea(tareaNueva, FichaOTModeloVista, EstadoRealizacionObligatorio, ValorLecturaObligatorio, ObservacionesObligadas, IdEstadoRealizacionDefecto, ObligarCampoObservacionesEstadoIncorrecto, ObservacionesTareaObligadas));

        // Marcamos la OT como modificada para reflejar los cambios en el listado
        FichaOTModeloVista.MarcarModificadaTareas();

        // Ordenamos las tareas para refrescar la vista
        FichaOTModeloVista.OrdenarTareas();
        UtilidadesDialogos.Toast(Traductor.Traducir("popupTarea.tareaAnadida"));
    }

    /// <summary>
    /// Removes the edited row from the sheet's Tareas; the remaining steps are the same as in
    /// AltaTarea.
    /// </summary>
    private void EliminarTarea()
    {
        // La eliminamos a la interfaz de la OT
        FichaOTModeloVista.Tareas.Remove(InterfazTarea);

        // Marcamos la OT como modificada para reflejar los cambios en el listado
        FichaOTModeloVista.MarcarModificadaTareas();

        // Ordenamos las tareas para refrescar la vista
        FichaOTModeloVista.OrdenarTareas();
        UtilidadesDialogos.Toast(Traductor.Traducir("popupTarea.tareaEliminada"));
    }

    /// <summary>
    /// Writes every form field, including the derived Valor, into the row's existing OTTarea. It
    /// flags the task PendienteSinc and sets it back on the row before marking and reordering the
    /// sheet's tasks.
    /// </summary>
    private void ModificarTarea()
    {
        OTTarea tarea = InterfazTarea.GetOTTarea();

        tarea.Id = Id;
        tarea.Nombre = Nombre;
        tarea.ValorLectura = ValorLectura;
        tarea.UnidadMedida = UnidadMedida;
        tarea.Valor = ObtenerValorDeFicha();
        tarea.ValorTipoDato = ValorTipoDatoEnumerado;
        tarea.ValorLecturaMinimo = ValorLecturaMinimo;
        tarea.ValorLecturaMaximo = ValorLecturaMaximo;
        tarea.Realizada = Realizada;
        tarea.TareaRealizacion = TareaRealizacion;
        tarea.Elemento = this. Elemento;
        tarea.Orden = Orden;
        tarea.Observaciones = Observaciones;
        tarea.PendienteSinc = true;

        InterfazTarea.SetOTTarea(tarea);

        // Marcamos la OT como modificada para reflejar los cambios en el listado
        FichaOTModeloVista.MarcarModificadaTareas();

        // Ordenamos las tareas para refrescar la vista
        FichaOTModeloVista.OrdenarTareas();
        UtilidadesDialogos.Toast(Traductor.Traducir("popupTarea.tareaModificada"));
    }

    /// <summary>
    /// Puts an entry with a null Id, named with the selector title, ahead of the stored states so
    /// the picker can show "no choice". If the table returns null or nothing, the current list is
    /// left as it was.
    /// </summary>
    private async Task CargarValoresListaTareaRealizacion()
    {
        BaseDatosTareaRealizacion baseDatosTareasRealizacion = new ();

        List<TareaRealizacion> tareasRealizacion = await baseDatosTareasRealizacion.ObtenerTodoAsync();

        if (tareasRealizacion != null && tareasRealizacion.Count > 0)
        {
            List<TareaRealizacion> listaTareasRealizacion = [new TareaRealizacion {Id = null, Nombre = Traductor.Traducir("listaSelectorObjetos.titulo")}];
            listaTareasRealizacion.AddRange(tareasRealizacion);

            ListaTareasRealizacion = new ObservableCollection<TareaRealizacion>(listaTareasRealizacion);
        }
    }

    /// <summary>
    /// The " " first entry lets the picker show no value; ObtenerValorDeFicha and
    /// ComprobarDatosFicha both treat it as empty.
    /// </summary>
    private void CargarValoresListaValoresBooleanos()
    {
        List<string> valoresBooleanosTraducidos = [Traductor.Traducir("general.si"), Traductor.Traducir("general.no")];
        List<string> listaValoresBooleanos = [" "];
        listaValoresBooleanos.AddRange(valoresBooleanosTraducidos);
        ListaValoresBooleanos = new ObservableCollection<string>(listaValoresBooleanos);
    }

    /// <summary>
    /// Same pattern as the realization states, with a " "-named placeholder ahead of the stored
    /// simple types.
    /// </summary>
    private async Task CargarValoresListaTiposDatoSencillos()
    {
        BaseDatosTipoDatoSencillo baseDatosTipoDatoSencillo = new ();

        List<TipoDatoSencillo> tipoDatoSencillos = await baseDatosTipoDatoSencillo.ObtenerTodoAsync();

        if (tipoDatoSencillos != null && tipoDatoSencillos.Count > 0)
        {
            List<TipoDatoSencillo> listaTipoDatoSencillos = [new TipoDatoSencillo { Nombre = " " }];
            listaTipoDatoSencillos.AddRange(tipoDatoSencillos);

            ListaTiposDatoSencillos = new ObservableCollection<TipoDatoSencillo>(listaTipoDatoSencillos);
        }
    }

    /// <summary>
    /// Reads every data type and keeps those whose IdTipoDatoSencillo equals the given Id, behind a
    /// " " placeholder. The whole collection is replaced each time.
    /// </summary>
    private async Task CargarValoresListaTiposDatoEnumerados(long? idTipoDatoSencillo)
    {
        BaseDatosTipoDato baseDatosTipoDato = new ();

        List<TipoDato> tipoDatos = await baseDatosTipoDato.ObtenerTodoAsync();

        if (tipoDatos != null && tipoDatos.Count > 0)
        {
            List<TipoDato> listaTipoDatos = new List<TipoDato> { new TipoDato { Nombre = " " } };
            listaTipoDatos.AddRange(tipoDatos.Where(td => td.IdTipoDatoSencillo == idTipoDatoSencillo));

            ListaTiposDato = new ObservableCollection<TipoDato>(listaTipoDatos);
        }
    }

    /// <summary>
    /// Reads every stored value and filters in memory down to those of one data type, behind a " "
    /// placeholder.
    /// </summary>
    private async Task CargarValoresListaValorTipoDato(long? idTipoDato)
    {
        BaseDatosValorTipoDato baseDatosValorTipoDato = new ();

        List<ValorTipoDato> tipoDatos = await baseDatosValorTipoDato.ObtenerTodoAsync();

        if (tipoDatos != null && tipoDatos.Count > 0)
        {
            List<ValorTipoDato> listaValorTipoDatos = new List<ValorTipoDato> { new ValorTipoDato() { Nombre = " " } };
            listaValorTipoDatos.AddRange(tipoDatos.Where(td => td.IdTipoDato == idTipoDato));
  
            ListaValoresTipoDatoEnumerados = new ObservableCollection<ValorTipoDato>(listaValorTipoDatos);
        }
    }

    // Confirmación de salida
    private async Task<bool> PreguntaEliminarTarea()
    {
        // Resolves to true when the accept button is pressed and false on cancel.
        ConfirmConfig configuracionPopupConfirmacionBorrado = new()
        {

            Title = Traductor.Traducir("popupTarea.tituloEliminarTarea"),
            Message = Traductor.Traducir("popupTarea.preguntaEliminarTarea"),
            OkText = Traductor.Traducir("general.aceptar"),
            CancelText = Traductor.Traducir("general.cancelar")
        };

        return await UserDialogs.Instance.ConfirmAsync(configuracionPopupConfirmacionBorrado);
    }

    // Comprueba que los datos de la ficha sean correctos.
    private bool ComprobarDatosFicha()
    {
        // Rules run in order and the first failure wins: it flags the required fields, shows its
        // alert and returns false. Without the feature token, only the reading range and the state
        // with Id 2 are checked. With the token, the else branch applies unless the user holds the
        // rule that lifts restrictions.
        if (!UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS))
        {
            // Applies only to an existing row that requires a reading. Example: with minimum 5,
            // maximum 10 and a reading of 12, the reading is out of range, so empty observations
            // fail.
            if (InterfazTarea != null && InterfazTarea.RequiereLectura && (ValorLectura != null && ValorLecturaMaximo != null && ValorLectura > ValorLecturaMaximo
                    || ValorLectura != null && ValorLecturaMinimo != null && ValorLectura < ValorLecturaMinimo))
            {
                if (String.IsNullOrWhiteSpace(Observaciones))
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios(this);
                    UtilidadesDialogos.Alerta(Traductor.Traducir("poupTarea.valorLecturaIncorrecto"));
                    return false;
                }
            }

            // A realization state whose Id is 2 requires observations.
            if (TareaRealizacion != null && TareaRealizacion.Id == 2)
            {
                if (string.IsNullOrWhiteSpace(Observaciones))
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios(this);
                    UtilidadesDialogos.Alerta(Traductor.Traducir("poupTarea.realizacionIncorrecta"));
                    return false;
                }
            }
        }
        // Si el usuario no tiene la regla de finalizar OT sin restricciones aplicamos las restricciones
        else if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES))
        {
            // With the token, an incorrect state requires observations only when the sheet enabled
            // that rule. The null-Id placeholder state is ignored.
            if (TareaRealizacion != null && TareaRealizacion.Id != null && !TareaRealizacion.Correcto && string.IsNullOrWhiteSpace(Observaciones) && ObligarCampoObservacionesEstadoIncorrecto)
            {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                UtilidadesDialogos.Alerta(Traductor.Traducir("poupTarea.realizacionIncorrecta"));
                return false;
            }

            // Out-of-range readings require observations when ObservacionesObligadas is set. A
            // null reading or null bound makes both comparisons false, so an empty reading passes
            // here.
            if (string.IsNullOrWhiteSpace(Observaciones) && ObservacionesObligadas && ((ValorLectura < ValorLecturaMinimo || ValorLectura > ValorLecturaMaximo)))
            {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                UtilidadesDialogos.Alerta(Traductor.Traducir("poupTarea.valorLecturaIncorrecto"));
                return false;
            }

            // The placeholder state with a null Id counts as no state for this check.
            if ((TareaRealizacion == null || TareaRealizacion.Id == null) && this.EstadoRealizacionObligatorio == true)
            {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                UtilidadesDialogos.Alerta(Traductor.Traducir("popupTarea.estadoRealizacionObligatorio.mensaje"), Traductor.Traducir("popupTarea.estadoRealizacionObligatorio.titulo"));
                return false;
            }
        }
        

        // These checks run only when editing an existing row with the feature token; a new task
        // skips them.
        if (InterfazTarea != null && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_TIPOS_DATO_TAREAS))
        {

            // Si el usuario no tiene la regla de finalizar OT sin restricciones aplicamos las restricciones
           if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)
                && ValorLecturaObligatorio)
            {
                // When a value is mandatory, the field for the simple type must be filled: a
                // reading for 2, a yes/no choice for 4, text for 1, a date for 3, and a non-blank
                // enumerated value for 5. Other types, or no type, pass.
                if (TipoDatoSencillo != null)
                {
                    long valorDeTexto = 2;
                    if (valorDeTexto.Equals(TipoDatoSencillo.Id))
                    {
                        if (ValorLectura == null)
                        {
                            UtilidadesPresentacion.NotificarCamposObligatorios(this);
                            UtilidadesDialogos.Alerta(Traductor.Traducir("fichaOT.valorLecturaObligado.mensaje"));
                            return false;
                        }
                    }
                    else
                    {
                        valorDeTexto = 4;
                        if (valorDeTexto.Equals(TipoDatoSencillo.Id))
                        {
                            // The blank " " boolean entry counts as no choice for this check.
                            if (string.IsNullOrWhiteSpace(ValorBooleano))
                            {
                                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                                UtilidadesDialogos.Alerta(Traductor.Traducir("fichaOT.valorLecturaObligado.mensaje"));
                                return false;
                            }
                        }
                        else
                        {
                            valorDeTexto = 1;
                            if (valorDeTexto.Equals(TipoDatoSencillo.Id))
                            {
                                // IsNullOrEmpty lets whitespace-only text through, unlike the
                                // blank checks used for the boolean and enumerated values.
                                if (string.IsNullOrEmpty(ValorTexto))
                                {
                                    UtilidadesPresentacion.NotificarCamposObligatorios(this);
                                    UtilidadesDialogos.Alerta(Traductor.Traducir("fichaOT.valorLecturaObligado.mensaje"));
                                    return false;
                                }

                            }
                            else
                            {
                                valorDeTexto = 3;
                                if (valorDeTexto.Equals(TipoDatoSencillo.Id))
                                {
                                    if (ValorFecha == null)
                                    {
                                        UtilidadesPresentacion.NotificarCamposObligatorios(this);
                                        UtilidadesDialogos.Alerta(Traductor.Traducir("fichaOT.valorLecturaObligado.mensaje"));
                                        return false;
                                    }

                                }
                                else
                                {
                                    valorDeTexto = 5;
                                    if (valorDeTexto.Equals(TipoDatoSencillo.Id))
                                    {
                                        // The " " placeholder counts as no value because its
                                        // Nombre is blank.
                                        if (ValorTipoDatoEnumerado == null || string.IsNullOrWhiteSpace(ValorTipoDatoEnumerado.Nombre))
                                        {
                                            UtilidadesPresentacion.NotificarCamposObligatorios(this);
                                            UtilidadesDialogos.Alerta(Traductor.Traducir("fichaOT.valorLecturaObligado.mensaje"));
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Required task observations are checked last, after any value check.
            if (!UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_MANT_PERMITE_FINALIZAR_CERRAR_OT_SIN_RESTRICCIONES)
                && ObservacionesTareaObligadas && string.IsNullOrWhiteSpace(Observaciones))
            {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                UtilidadesDialogos.Alerta(Traductor.Traducir("poupTarea.observacionesObligadas"));
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Shows the value field for the given Id and hides the others. Id 5 shows both the data type
    /// picker and its value picker; any other Id, or null, hides them all.
    /// </summary>
    private void VisibilidadCamposValor(long? idTipoDatoSencillo)
    {
        long valorDeTexto = 1;
        this.MostrarCampoValorTexto = valorDeTexto.Equals(idTipoDatoSencillo);
        valorDeTexto = 2;
        this.MostrarValorLectura = valorDeTexto.Equals(idTipoDatoSencillo);
        valorDeTexto = 3;
        this.MostrarCampoValorFecha = valorDeTexto.Equals(idTipoDatoSencillo);
        valorDeTexto = 4;
        this.MostrarCampoValorBooleano = valorDeTexto.Equals(idTipoDatoSencillo);
        valorDeTexto = 5;
        this.MostrarCampoTipoDatoEnumerado = this.MostrarCampoValorEnumerado = valorDeTexto.Equals(idTipoDatoSencillo);


    }

    /// <summary>
    /// Clears the date; for type 3, ObtenerValorDeFicha then returns null.
    /// </summary>
    private void EliminarValorFecha()
    {
        ValorFecha = null;
    }
    #endregion    
}
