/*
 * Backs a service-request form page that either creates a request for a given service (Alta) or
 * shows an existing request (Consulta). The constructor fixes the mode and the id to fetch.
 * LoadDataAsync then calls CargarDatosFicha, which downloads the service or request, stores it in
 * Servicio or Solicitud, and runs VisibilidadCamposFicha before InformarDatosFicha. Every bindable
 * property raises change notifications through SetValue, and the Obligatorio setters rebuild their
 * field labels. In Alta, EnviarSolicitud validates required fields, asks for confirmation, builds
 * a Solicitud from the bound values plus an optional device location, and posts it, while a QR
 * read fills the property, zone and element.
 */
using RenleZa.Presentacion.Vista;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.Atributos.Enumerado;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos;
using RenleZa.Recursos.Diccionario;
using RenleZa.Negocio.Servicio;
using RenleZa.Negocio.Servicio.solicitudes2;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controls.UserDialogs.Maui;
using RenleZa.Nucleo.Componentes;
using RenleZa.Presentacion.Vista.Elemento;
using Constantes = RenleZa.Nucleo.Constantes;
namespace RenleZa.Presentacion.ModeloVista;

/// <summary>
/// Versión para alta y consulta del formulario.
/// </summary>
public class FormularioSolicitudModeloVista : BaseModeloVista
{
    #region INICIO

    /// <summary>
    /// Only the Alta constructor sets this. If it is null, CargarDatosServicio finds no service and
    /// navigates back.
    /// </summary>
    readonly long? IdServicio;
    /// <summary>
    /// Only the Consulta constructor sets this. It is also handed to PopupRecepcionarVista so the
    /// popup can act on the same request.
    /// </summary>
    readonly long? IdSolicitud;
    /// <summary>
    /// Assigned by CargarDatosFicha or CargarDatosFichaSolicitud; in Consulta it comes from the
    /// loaded request. VisibilidadCamposFicha, InformarDatosFicha and ObtenerSolicitudDeFicha
    /// dereference it without a null check.
    /// </summary>
    TipoServicio Servicio;
    /// <summary>
    /// Stays null in Alta, which is why the Alta branch of VisibilidadCamposFicha reads it through
    /// the null-conditional operator.
    /// </summary>
    Solicitud Solicitud;
    /// <summary>
    /// Passed through to the receive popup as-is. It is null when the caller supplies none.
    /// </summary>
    public Func<Task> FuncRecargarListaMisSolicitudes;

    public FormularioSolicitudModeloVista(TipoServicio servicio)
    {
        // A null service leaves both IdServicio and Titulo null, so the later load finds nothing
        // and leaves the page.
        Operacion = OperacionFicha.Alta;
        IdServicio = servicio?.Id;
        Titulo = servicio?.NombrePortal;
    }

    /// <summary>
    /// Constructor para ver su Ficha
    /// </summary>
    /// <param name="solicitud"></param>
    public FormularioSolicitudModeloVista(Solicitud solicitud, Func<Task> funcRecargarListaSolicitudes = null)
    {
        // Only the request's Id and Asunto are used here. The full request is fetched again by id
        // in CargarDatosSoliticud.
        Operacion = OperacionFicha.Consulta;
        IdSolicitud = solicitud?.Id;
        Titulo = solicitud?.Asunto;
        FuncRecargarListaMisSolicitudes = funcRecargarListaSolicitudes;
    }

    public override void OnStart()
    {
        base.OnStart();

        if (Operacion == OperacionFicha.Alta)
        {
            // The permission request runs without being awaited, so the page keeps starting while
            // the prompt is shown. ObtenerSolicitudDeFicha checks the permission again before
            // reading coordinates.
            _ = UtilidadesPermisos.SolicitarPermisoLocalizacion();
        }
    }

    /// <summary>
    /// The service (Alta) or the request (Consulta) is loaded when the page first appears.
    /// </summary>
    public override async Task LoadDataAsync()
    {
        await base.LoadDataAsync();
        // The finally block clears the loading flag even if CargarDatosFicha throws, so the
        // spinner cannot stay on.
        MostrarCargando = true;
        try
        {
            await CargarDatosFicha();
        }
        finally
        {
            MostrarCargando = false;
        }
    }

    #endregion INICIO


    #region PROPIEDADES

    /// <summary>
    /// Defaults to Alta and is set by each constructor before any load. Almost every method
    /// branches on it, and SeleccionarImagen also treats Modificacion as editable.
    /// </summary>
    OperacionFicha _Operacion = OperacionFicha.Alta;
    public OperacionFicha Operacion
    {
        get => _Operacion;
        set => SetValue(ref _Operacion, value);
    }


    bool _MostrarNumeroSolicitud = false;
    public bool MostrarNumeroSolicitud
    {
        get => _MostrarNumeroSolicitud;
        set => SetValue(ref _MostrarNumeroSolicitud, value);
    }


    bool _MostrarTipoServicio = false;
    public bool MostrarTipoServicio
    {
        get => _MostrarTipoServicio;
        set => SetValue(ref _MostrarTipoServicio, value);
    }

    /// <summary>
    /// Label for the subject field. The ObligatorioAsunto setter rebuilds it: true gives the
    /// translated label followed by " *", and false gives the bare label.
    /// </summary>
    string _TagCampoAsunto = Traductor.Traducir("formularioSolicitud.asunto");
    public string TagCampoAsunto
    {
        get => _TagCampoAsunto;
        set => SetValue(ref _TagCampoAsunto, value);
    }

    public bool ObligatorioAsunto
    {
        get => _ObligatorioAsunto;
        set 
        {  
            // The flag is stored first, then the label is rebuilt from the new value so the
            // asterisk tracks it.
            SetValue(ref _ObligatorioAsunto, value);
            TagCampoAsunto = Traductor.Traducir("formularioSolicitud.asunto") + (value ? " *" : "");
            
        }
    }
    bool _ObligatorioAsunto = false;

    public bool MostrarAsunto
    {
        get => _MostrarAsunto;
        set => SetValue(ref _MostrarAsunto, value);
    }
    bool _MostrarAsunto = false;

    /// <summary>
    /// VisibilidadCamposFicha sets this to true in Alta and false in Consulta.
    /// </summary>
    public bool ActivarAsunto
    {
        get => _ActivarAsunto;
        set => SetValue(ref _ActivarAsunto, value);
    }
    bool _ActivarAsunto = false;


    int? _MaxLengthAsunto = 2000;
    public int? MaxLengthAsunto
    {
        get => _MaxLengthAsunto;
        set => SetValue(ref _MaxLengthAsunto, value);
    }


    /// <summary>
    /// In Alta this is built from the service's allowed values. In Consulta it is built from the
    /// request's chosen id plus its values. ObtenerSolicitudDeFicha reads Valor.Id and Valor.Nombre
    /// from it.
    /// </summary>
    Enumerado _Prioridad;
    public Enumerado Prioridad
    {
        get => _Prioridad;
        set => SetValue(ref _Prioridad, value);
    }

    string _TagDescripcion = Traductor.Traducir("formularioSolicitud.descripcion");
    public string TagDescripcion
    {
        get => _TagDescripcion;
        set => SetValue(ref _TagDescripcion, value);
    }

    public bool ObligatorioDescripcion
    {
        get => _ObligatorioDescripcion;
        set 
        {
            // Same pattern as the subject: store the flag, then append " *" to the description
            // label when required.
            SetValue(ref _ObligatorioDescripcion, value);
            TagDescripcion = Traductor.Traducir("formularioSolicitud.descripcion") + (value ? " *" : "");
        }
    }
    bool _ObligatorioDescripcion = false;

    public bool MostrarDescripcion
    {
        get => _MostrarDescripcion;
        set => SetValue(ref _MostrarDescripcion, value);
    }
    bool _MostrarDescripcion = false;

    public bool ActivarDescripcion
    {
        get => _ActivarDescripcion;
        set => SetValue(ref _ActivarDescripcion, value);
    }
    bool _ActivarDescripcion = false;

    int? _MaxLengthDescripcion = 2000;
    public int? MaxLengthDescripcion
    {
        get => _MaxLengthDescripcion;
        set => SetValue(ref _MaxLengthDescripcion, value);
    }


    public bool MostrarPrioridad
    {
        get => _MostrarPrioridad;
        set => SetValue(ref _MostrarPrioridad, value);
    }
    bool _MostrarPrioridad = false;

    public bool ActivarPrioridad
    {
        get => _ActivarPrioridad;
        set => SetValue(ref _ActivarPrioridad, value);
    }
    bool _ActivarPrioridad = false;

    public bool MostrarFechaEntregaPrevista
    {
        get => _MostrarFechaEntregaPrevista;
        set => SetValue(ref _MostrarFechaEntregaPrevista, value);
    }
    bool _MostrarFechaEntregaPrevista = false;

    public bool ActivarFechaEntregaPrevista
    {
        get => _ActivarFechaEntregaPrevista;
        set => SetValue(ref _ActivarFechaEntregaPrevista, value);
    }
    bool _ActivarFechaEntregaPrevista = false;

    public bool MostrarFechaRegistro
    {
        get => _MostrarFechaRegistro;
        set => SetValue(ref _MostrarFechaRegistro, value);
    }
    bool _MostrarFechaRegistro = false;

    public bool ActivarFechaRegistro
    {
        get => _ActivarFechaRegistro;
        set => SetValue(ref _ActivarFechaRegistro, value);
    }
    bool _ActivarFechaRegistro = false;

    public bool MostrarEstado
    {
        get => _MostrarEstado;
        set => SetValue(ref _MostrarEstado, value);
    }
    bool _MostrarEstado = false;

    public bool MostrarInmueble
    {
        get => _MostrarInmueble;
        set => SetValue(ref _MostrarInmueble, value);
    }
    bool _MostrarInmueble = false;

    public bool MostrarZona
    {
        get => _MostrarZona;
        set => SetValue(ref _MostrarZona, value);
    }
    bool _MostrarZona = false;


    public bool MostrarElemento
    {
        get => _MostrarElemento;
        set => SetValue(ref _MostrarElemento, value);
    }
    bool _MostrarElemento = false;

    /// <summary>
    /// Usado cuando viene una solicitud de las solapas. Mira que has marcado Mostrar para los de arriba y si no hay ninguno que no sea solapa, muestra/oculta esta linea.
    /// </summary>
    public bool MostrarLineaVacia
    {
        get => _MostrarLineaVacia;
        set => SetValue(ref _MostrarLineaVacia, value);
    }
    bool _MostrarLineaVacia = false;

    /// <summary>
    /// Botón para abrir el Leer QR
    /// </summary>
    public bool MostrarQR
    {
        get => _MostrarQR;
        set => SetValue(ref _MostrarQR, value);
    }
    /// <summary>
    /// True in Alta only when the service has AutorizacionQR, and always false in Consulta.
    /// </summary>
    bool _MostrarQR = false;


    string _TagCampoUbicacion = Traductor.Traducir("formularioSolicitud.ubicacion");
    public string TagCampoUbicacion
    {
        get => _TagCampoUbicacion;
        set => SetValue(ref _TagCampoUbicacion, value);
    }

    public bool ObligatorioUbicacion
    {
        get => _ObligatorioUbicacion;
        set 
        {
            // Same pattern as the subject: store the flag, then append " *" to the location label
            // when required.
            SetValue(ref _ObligatorioUbicacion, value);
            TagCampoUbicacion = Traductor.Traducir("formularioSolicitud.ubicacion") + (value ? " *" : "");
        }
    }
    bool _ObligatorioUbicacion = false;

    public bool MostrarUbicacion
    {
        get => _MostrarUbicacion;
        set => SetValue(ref _MostrarUbicacion, value);
    }
    bool _MostrarUbicacion = false;

    public bool ActivarUbicacion
    {
        get => _ActivarUbicacion;
        set => SetValue(ref _ActivarUbicacion, value);
    }
    bool _ActivarUbicacion = false;

    public bool MostrarFotos
    {
        get => _MostrarFotos;
        set => SetValue(ref _MostrarFotos, value);
    }
    bool _MostrarFotos = false;

    public bool MostrarAtributosLibres
    {
        get => _MostrarAtributosLibres;
        set => SetValue(ref _MostrarAtributosLibres, value);
    }
    bool _MostrarAtributosLibres = false;

    /// <summary>
    /// Raised for the whole of EnviarSolicitud and reset in its finally block.
    /// </summary>
    public bool EnviarSolicitudCargando
    {
        get => _EnviarSolicitudCargando;
        set => SetValue(ref _EnviarSolicitudCargando, value);
    }
    bool _EnviarSolicitudCargando = false;


    public string Titulo
    {
        get => _Titulo;
        set => SetValue(ref _Titulo, value);
    }
    string _Titulo;

    public long? NumeroSolicitud
    {
        get => _NumeroSolicitud;
        set => SetValue(ref _NumeroSolicitud, value);
    }
    long? _NumeroSolicitud;

    public string TipoServicio
    {
        get => _TipoServicio;
        set => SetValue(ref _TipoServicio, value);
    }
    string _TipoServicio;

    public string Asunto
    {
        get => _Asunto;
        set => SetValue(ref _Asunto, value);
    }
    string _Asunto;

    public string Descripcion
    {
        get => _Descripcion;
        set => SetValue(ref _Descripcion, value);
    }
    string _Descripcion;

    /// <summary>
    /// Date and time are held in separate properties and recombined in ObtenerSolicitudDeFicha. For
    /// example, 14:30 on some day becomes Date = midnight of that day and Hora = 14:30.
    /// </summary>
    public DateTime? FechaEntregaPrevista
    {
        get => _FechaEntregaPrevista;
        set => SetValue(ref _FechaEntregaPrevista, value);
    }
    DateTime? _FechaEntregaPrevista;

    public TimeSpan? HoraEntregaPrevista
    {
        get => _HoraEntregaPrevista;
        set => SetValue(ref _HoraEntregaPrevista, value);
    }
    TimeSpan? _HoraEntregaPrevista;

    public DateTime? FechaRegistro
    {
        get => _FechaRegistro;
        set => SetValue(ref _FechaRegistro, value);
    }
    DateTime? _FechaRegistro;

    public TimeSpan? HoraRegistro
    {
        get => _HoraRegistro;
        set => SetValue(ref _HoraRegistro, value);
    }
    TimeSpan? _HoraRegistro;

    public long? IdEstado
    {
        get => _IdEstado;
        set => SetValue(ref _IdEstado, value);
    }
    long? _IdEstado;

    public string NombreEstado
    {
        get => _NombreEstado;
        set => SetValue(ref _NombreEstado, value);
    }
    string _NombreEstado;

    public Espacio Inmueble
    {
        get => _Inmueble;
        set 
        {
            SetValue(ref _Inmueble, value);
            // TextoInmueble is computed from Inmueble, so its change is raised by hand after each
            // assignment.
            OnPropertyChanged(nameof(TextoInmueble));
        }
    }
    Espacio _Inmueble;

    /// <summary>
    /// Formats the property for display. Referencia "A1" with Nombre "Hall" gives "A1 - Hall". Only
    /// Referencia gives "A1". Only Nombre with Id 7 gives "Hall (7)". With neither, just the Id
    /// text is shown.
    /// </summary>
    public string TextoInmueble
    {
        get
        {
            if (Inmueble != null)
            {
                if (!string.IsNullOrWhiteSpace(Inmueble.Referencia) && !string.IsNullOrWhiteSpace(Inmueble.Nombre))
                {
                    return Inmueble.Referencia + " - " + Inmueble.Nombre;
                }
                else if (!string.IsNullOrWhiteSpace(Inmueble.Referencia) && string.IsNullOrWhiteSpace(Inmueble.Nombre))
                {
                    return Inmueble.Referencia;
                }
                else
                {
                    return (!string.IsNullOrWhiteSpace(Inmueble.Nombre) ? Inmueble.Nombre + " (" : "") + Inmueble.Id.ToString() + (!string.IsNullOrWhiteSpace(Inmueble.Nombre) ? ")" : "");
                }
            }
            return null;
        }
    }

    public Zona Zona
    {
        get => _Zona;
        set
        {
            SetValue(ref _Zona, value);
            // TextoZona depends on Zona, so its change is raised after each assignment.
            OnPropertyChanged(nameof(TextoZona));
        }
    }
    Zona _Zona;

    /// <summary>
    /// Uses the same formatting rules as TextoInmueble: "Ref - Name", "Ref", "Name (Id)" or just
    /// the Id.
    /// </summary>
    public string TextoZona
    {
        get
        {
            if (Zona != null)
            {
                if (!string.IsNullOrWhiteSpace(Zona.Referencia) && !string.IsNullOrWhiteSpace(Zona.Nombre))
                {
                    return Zona.Referencia + " - " + Zona.Nombre;
                }
                else if (!string.IsNullOrWhiteSpace(Zona.Referencia) && string.IsNullOrWhiteSpace(Zona.Nombre))
                {
                    return Zona.Referencia;
                }
                else
                {
                    return (!string.IsNullOrWhiteSpace(Zona.Nombre) ? Zona.Nombre + " (" : "") + Zona.Id.ToString() + (!string.IsNullOrWhiteSpace(Zona.Nombre) ? ")" : "");
                }
            }
            return null;
        }
    }

    public Objeto Elemento
    {
        get => _Elemento;
        set 
        {
            SetValue(ref _Elemento, value);
            // TextoElemento depends on Elemento, so its change is raised after each assignment.
            OnPropertyChanged(nameof(TextoElemento));
        }
    }
    Objeto _Elemento;

    /// <summary>
    /// Uses the same formatting rules as TextoInmueble, applied to the element.
    /// </summary>
    public string TextoElemento
    {
        get
        {
            if (Elemento != null)
            {
                if (!string.IsNullOrWhiteSpace(Elemento.Referencia) && !string.IsNullOrWhiteSpace(Elemento.Nombre))
                {
                    return Elemento.Referencia + " - " + Elemento.Nombre;
                }
                else if (!string.IsNullOrWhiteSpace(Elemento.Referencia) && string.IsNullOrWhiteSpace(Elemento.Nombre))
                {
                    return Elemento.Referencia;
                }
                else
                {
                    return (!string.IsNullOrWhiteSpace(Elemento.Nombre) ? Elemento.Nombre + " (" : "") + Elemento.Id.ToString() + (!string.IsNullOrWhiteSpace(Elemento.Nombre) ? ")" : "");
                }
            }
            return null;
        }
    }

    public string Ubicacion
    {
        get => _Ubicacion;
        set => SetValue(ref _Ubicacion, value);
    }
    string _Ubicacion;

    /// <summary>
    /// The list object taken from Servicio or Solicitud is assigned directly.
    /// ObtenerSolicitudDeFicha then places that same list in the outgoing request, together with
    /// the values the form wrote into it.
    /// </summary>
    public List<AtributoLibre> ListaAtributosLibres
    {
        get => _ListaAtributosLibres;
        set => SetValue(ref _ListaAtributosLibres, value);
    }
    List<AtributoLibre> _ListaAtributosLibres;

    public bool MostrarCargando
    {
        get => _MostrarCargando;
        set => SetValue(ref _MostrarCargando, value);
    }
    bool _MostrarCargando = false;

    public bool MostrarBotonRecepcionar
    {
        // The stored flag is combined with a user token check on every read. The button therefore
        // needs both VisibilidadCamposFicha's decision and the functionality token.
        get => _MostrarBotonRecepcionar && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_RECEPCIONAR_SOLICITUD);
        set => SetValue(ref _MostrarBotonRecepcionar, value);
    }
    bool _MostrarBotonRecepcionar = true;

    #endregion PROPIEDADES


    #region COMMANDS

    /// <summary>
    /// Each read of these properties creates a new command. Repeated taps are blocked by CanClick
    /// and DisableClick inside the handlers, not by command state.
    /// </summary>
    public IAsyncCommand CommandEnviarSolicitud => new AsyncCommand(EnviarSolicitud);

    public IAsyncCommand CommandLeerQR => new AsyncCommand(AbrirLectorQR);

    public IAsyncCommand<ImagenCarrousel> SeleccionarImagenCommand => new AsyncCommand<ImagenCarrousel>(SeleccionarImagen);
    public ICommand CommandAbrirPopupRecepcionarSolicitud => new Command(AbrirPopupRecepcionarSolicitud);

    #endregion COMMANDS

    #region COMPONENTES

    /// <summary>
    /// Holds the downloaded images in Consulta and the user's new photos in Alta. Only
    /// ObtenerNuevasImagenes is sent on submit.
    /// </summary>
    public CarrouselImagenes CarrouselImagenes { get; set; } = new CarrouselImagenes();

    public Color PlaceHolderColorAtributos { get; } = RecursosInfo.GrisClaro;

    #endregion COMPONENTES


    #region METODOS CARGAR DATOS

    private async Task CargarDatosFicha()
    {
        // When a loader returns null, nothing is assigned, because that loader has already queued
        // navigation back.
        if (Operacion == OperacionFicha.Alta)
        {
            TipoServicio servicio = await CargarDatosServicio();
            if (servicio != null)
            {
                Servicio = servicio;

                VisibilidadCamposFicha();
                InformarDatosFicha();
            }
        }
        else if (Operacion == OperacionFicha.Consulta)
        {
            Solicitud solicitud = await CargarDatosSoliticud();
            if (solicitud != null)
            {
                Solicitud = solicitud;
                // In Consulta the service is not downloaded separately; the one embedded in the
                // request is used.
                Servicio = solicitud.Servicio;

                // Visibility runs before the data step because InformarDatosFicha checks
                // MostrarFotos to decide whether to download images.
                VisibilidadCamposFicha();
                InformarDatosFicha();
            }
        }
    }

    /// <summary>
    /// Sets the Mostrar and Activar flags from the service configuration. It requires Servicio to
    /// be set, and the Consulta branch also requires Solicitud.
    /// </summary>
    void VisibilidadCamposFicha()
    {
        if (Operacion == OperacionFicha.Alta)
        {
            MostrarNumeroSolicitud = false;
            MostrarTipoServicio = false;
            MostrarEstado = false;

            MostrarQR = Servicio.AutorizacionQR;

            MostrarAsunto = Servicio.MostrarAsunto || ObligatorioAsunto;
            // In Alta the subject is always editable once shown.
            ActivarAsunto = true;

            // The Obligatorio flag is assigned first, so a required description forces the field
            // visible.
            ObligatorioDescripcion = Servicio.ObligatorioDescripcionDetallada;
            MostrarDescripcion = Servicio.MostrarDescripcionDetallada || ObligatorioDescripcion;
            ActivarDescripcion = MostrarDescripcion;

            MostrarPrioridad = Servicio.MostrarPrioridad;
            ActivarPrioridad = MostrarPrioridad;

            MostrarFechaEntregaPrevista = Servicio.MostrarFechaEntregaPrevista;
            ActivarFechaEntregaPrevista = MostrarFechaEntregaPrevista;

            // On the first Alta load Solicitud is null, so this is false. Only a QR read via
            // LeerQR can turn it on.
            MostrarInmueble = Solicitud?.NombreEspacio != null;
            MostrarZona = false;
            MostrarElemento = false;

            // Same order as the description: a required location forces the field visible.
            ObligatorioUbicacion = Servicio.ObligatorioUbicacion;
            MostrarUbicacion = Servicio.MostrarUbicacion || ObligatorioUbicacion;
            ActivarUbicacion = MostrarUbicacion;

            MostrarFotos = Servicio.MostrarFotos;

            MostrarFechaRegistro = false;
            ActivarFechaRegistro = false;

            // Alta never offers the receive button, whatever the user's token.
            MostrarBotonRecepcionar = false;
        }
        else if (Operacion == OperacionFicha.Consulta)
        {
            MostrarNumeroSolicitud = true;
            MostrarTipoServicio = true;
            MostrarEstado = true;

            MostrarQR = false; //Para consulta no hay que mostrar el botón de Qr

            MostrarAsunto = Servicio.MostrarAsunto;
            ActivarAsunto = false;

            MostrarDescripcion = Servicio.MostrarDescripcionDetallada;
            ActivarDescripcion = false;

            MostrarPrioridad = Servicio.MostrarPrioridad;
            ActivarPrioridad = false;

            MostrarFechaEntregaPrevista = Servicio.MostrarFechaEntregaPrevista;
            ActivarFechaEntregaPrevista = false;

            MostrarInmueble = Solicitud?.NombreEspacio != null;
            // Zone and element appear only when the service allows QR and the request carries a
            // name for them.
            MostrarZona = Servicio.AutorizacionQR && Solicitud?.NombreZona != null;
            MostrarElemento = Servicio.AutorizacionQR && Solicitud?.NombreElemento != null;

            MostrarUbicacion = Servicio.MostrarUbicacion;
            ActivarUbicacion = false;

            // Photos need the service flag and at least one document. A request with an empty
            // document list hides the carousel and skips DescargarImagenes.
            MostrarFotos = Servicio.MostrarFotos && Solicitud?.Documentos is not null && Solicitud.Documentos.Count > 0;

            MostrarFechaRegistro = true;
            ActivarFechaRegistro = false;

            // The stored flag is true only when the request's state id equals 6. The getter still
            // adds the token check.
            MostrarBotonRecepcionar = Solicitud.IdEstado.Equals(6L);
        }
    }

    /// <summary>
    /// Copies service defaults (Alta) or request values (Consulta) into the bound properties. Any
    /// exception goes to TratarExcepcion, so the fields may be only partly filled.
    /// </summary>
    void InformarDatosFicha()
    {
        try
        {
            if (Operacion == OperacionFicha.Alta)
            {
                // Alta starts the expected delivery at the current date and time.
                FechaEntregaPrevista = UtilidadesFecha.ObtenerFechaActual().Date;
                HoraEntregaPrevista = UtilidadesFecha.ObtenerFechaActual().TimeOfDay;
                Prioridad = new Enumerado(Servicio.ValoresPrioridad);

                if (Servicio.AtributosLibres != null && Servicio.AtributosLibres.Count > 0)
                {
                    MostrarAtributosLibres = true;
                    ListaAtributosLibres = Servicio.AtributosLibres;
                }
            }
            else if (Operacion == OperacionFicha.Consulta)
            {
                NumeroSolicitud = Solicitud.Id;
                // Missing text values become a single space rather than null.
                TipoServicio = Servicio.Nombre ?? " ";
                Asunto = Solicitud.Asunto ?? " ";

                Descripcion = Solicitud.Descripcion ?? " ";

                Prioridad = new Enumerado(Solicitud.IdPrioridad, Solicitud.ValoresPrioridad);

                FechaEntregaPrevista = Solicitud.FechaEntregaPrevista?.Date;
                HoraEntregaPrevista = Solicitud.FechaEntregaPrevista?.TimeOfDay;
                FechaRegistro = Solicitud.FechaRegistro?.Date;
                HoraRegistro = Solicitud.FechaRegistro?.TimeOfDay;
                IdEstado = Solicitud.IdEstado;
                NombreEstado = Solicitud.NombreEstado ?? " ";

                // These objects are built even when the request's ids and names are null, so the
                // Texto properties return text. Whether each row shows is decided by the Mostrar
                // flags set earlier.
                Inmueble = new Espacio(Solicitud.IdEspacio, Solicitud.NombreEspacio, Solicitud.ReferenciaEspacio);
                Zona = new Zona(Solicitud.IdZona, Solicitud.NombreZona, Solicitud.ReferenciaZona);
                Elemento = new Objeto(Solicitud.IdElemento, Solicitud.NombreElemento, Solicitud.ReferenciaElemento);

                Ubicacion = Solicitud.Ubicacion ?? " ";

                // The attribute list and its flag are only replaced when the request has at least
                // one attribute; otherwise the previous state remains.
                if (Solicitud.AtributosLibres != null && Solicitud.AtributosLibres.Count > 0)
                {
                    MostrarAtributosLibres = true;
                    ListaAtributosLibres = Solicitud.AtributosLibres;
                }

                if (MostrarFotos)
                {
                    // The download runs without being awaited, so images reach the carousel after
                    // this method has returned.
                    _ = DescargarImagenes();
                }
            }
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al informar Datos de Ficha.");
        }
    }

    /// <summary>
    /// Carga los datos del servicio en el caso del Alta.
    /// </summary>
    /// <returns></returns>
    async Task<TipoServicio> CargarDatosServicio()
    {
        // Returns the service for Alta. If there is no id or the download returns null, it logs,
        // queues a page pop on the main thread and returns null so the caller skips filling the
        // form.
        ServicioTipoServicio ServicioServicio = new();

        TipoServicio servicio = null;
        if (IdServicio.HasValue)
        {
            servicio = await ServicioServicio.ObtenerServicio(IdServicio.Value);
        }

        if (servicio == null)
        {
            Log.e("Error al descargar el Servicio");

            // The pop is only queued, not awaited, so null is returned immediately.
            Device.BeginInvokeOnMainThread(async () =>
            {
                //Se va para atrás 
                await Application.Current.MainPage.Navigation.PopAsync();
            });
            return null; //VOLVER PORQUE NO HAY DATOS
        }

        return servicio;
    }

    /// <summary>
    /// Carga los datos de la solicitud en el caso de las otras ramas.
    /// </summary>
    /// <returns></returns>
    async Task<Solicitud> CargarDatosSoliticud()
    {
        // Mirrors CargarDatosServicio for the Consulta request: no id or a null download logs,
        // queues a pop and returns null.
        ServicioSolicitud ServicioSolicitud = new();

        Solicitud solicitud = null;
        if (IdSolicitud.HasValue)
        {
            solicitud = await ServicioSolicitud.ObtenerSolicitud(IdSolicitud.Value);
        }

        if (solicitud == null)
        {
            Log.e("Error al descargar la solicitud");

            Device.BeginInvokeOnMainThread(async () =>
            {
                //Se va para atrás 
                await Application.Current.MainPage.Navigation.PopAsync();
            });
            return null; //VOLVER PORQUE NO HAY DATOS
        }

        return solicitud;
    }

    async Task DescargarImagenes()
    {
        // Only requests with at least one document are downloaded.
        if (Solicitud.Documentos is not null && Solicitud.Documentos.Count > 0)
        {
            ServicioDocumento servicioDocumento = new();
            // One download task per document: AnadirImagenes enumerates the sequence several times.
            IEnumerable<Task<Documento<ImageSource>>> imagenes = Solicitud.Documentos.Select(documento => servicioDocumento.ObtenerDocumentoImagen(documento)).ToList();
            await CarrouselImagenes.AnadirImagenes(imagenes);
        }
    }

    #endregion METODOS CARGAR DATOS


    #region COMMANDS

    /// <summary>
    /// Submits a new request. Validation runs first and short-circuits, so the confirmation dialog
    /// appears only when every required field is filled.
    /// </summary>
    private async Task EnviarSolicitud()
    {
        if (!CanClick())
        {
            return;
        }

        DisableClick();
        EnviarSolicitudCargando = true;
        try
        {
            if (ComprobarCamposObligatoriosVacios() && await PreguntaEnviarSolicitud())
            {
                ServicioSolicitud ServicioSolicitud = new();

                // The -1 start value counts as failure, as does a null id. In either case the page
                // stays open with no success message.
                long? idSolicitud = -1;
                // The loading dialog covers building and posting the request and is closed before
                // the success alert appears.
                using (UserDialogs.Instance.Loading(Traductor.Traducir("general.cargando")))
                {
                    Solicitud solicitudFicha = await ObtenerSolicitudDeFicha();
                    List<Documento<ImageSource>> images = CarrouselImagenes.ObtenerNuevasImagenes();
                    // Only photos added in this session are attached to the request.
                    solicitudFicha.Documentos = new(images);
                    idSolicitud = await ServicioSolicitud.AltaSolicitud(solicitudFicha);
                }

                if (idSolicitud.HasValue && idSolicitud != -1)
                {
                    // The flag is cleared before the alert; the finally block clears it again on
                    // every path.
                    EnviarSolicitudCargando = false;
                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("formularioSolicitud.solicitudCreada", idSolicitud.ToString()));
                    // The page is popped only after the user dismisses the confirmation alert.
                    await MainThread.InvokeOnMainThreadAsync(async () =>
                    {
                       return await Application.Current.MainPage.Navigation.PopAsync();
                    });
                }
            }
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al recargar los datos de la página.");
        }
        finally
        {
            EnviarSolicitudCargando = false;
            EnableClick();
        }
    }

    /// <summary>
    /// Builds a new request from the current bound values. Id and FechaRegistro are left null.
    /// </summary>
    async Task<Solicitud> ObtenerSolicitudDeFicha()
    {
        long? id = null;

        TipoServicio servicio = Servicio;
        string asunto = Asunto;
        string descripcion = Descripcion;
        // The due date and time are joined only when the service shows the field and a date is
        // set. For example, midnight plus 09:15 gives 09:15 that day; otherwise the result is
        // null.
        DateTime? fechaEntregaPrevista = Servicio.MostrarFechaEntregaPrevista && FechaEntregaPrevista != null ? ((DateTime)FechaEntregaPrevista).Date.Add((TimeSpan)HoraEntregaPrevista) : null;
        DateTime? fechaRegistro = null;
        long? idEspacio = Inmueble?.Id;
        long? idZona = Zona?.Id;
        long? idElemento = Elemento?.Id;
        string ubicacion = Ubicacion;
        List<AtributoLibre> atributosLibres = ListaAtributosLibres;
        Enumerado prioridad = Prioridad;
        double? coordenadaX = null;
        double? coordenadaY = null;

        // Coordinates are read only if permission is already granted. If location services are
        // off, an alert is shown and one retry is made. A second failure leaves the coordinates
        // null, and the request is sent without them.
        if (await UtilidadesPermisos.ComprobarPermisoLocalizacion())
        {
            Microsoft.Maui.Devices.Sensors.Location localizacion;
            try
            {
                localizacion = await Geolocalizador.ObtenerLocalizacion(false);
            }
            catch (GeolocalizadorNotEnabledException)
            {
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("formularioSolicitud.geolocalizacionNoActivadaMensaje"), Traductor.Traducir("formularioSolicitud.geolocalizacionNoActivadaTitulo"));
                try
                {
                    localizacion = await Geolocalizador.ObtenerLocalizacion(false);
                }
                catch
                {
                    localizacion = null;
                }
            }
            if (localizacion != null)
            {
                // X carries longitude and Y carries latitude.
                coordenadaX = localizacion.Longitude;
                coordenadaY = localizacion.Latitude;
            }
        }

        // Priority id and name are null when there is no Prioridad or no value has been chosen.
        Solicitud solicitud = new() { Id = id, Servicio = servicio, Asunto = asunto, Descripcion = descripcion, FechaEntregaPrevista = fechaEntregaPrevista, FechaRegistro = fechaRegistro, IdEspacio = idEspacio, IdZona = idZona, IdElemento = idElemento, Ubicacion = ubicacion, AtributosLibres = atributosLibres, IdPrioridad = prioridad?.Valor?.Id, NombrePrioridad = prioridad?.Valor?.Nombre, CoordenadaX = coordenadaX, CoordenadaY = coordenadaY };

        return solicitud;
    }

    /// <summary>
    /// Returns true only when the user presses the accept button.
    /// </summary>
    async Task<bool> PreguntaEnviarSolicitud()
    {
        ConfirmConfig config = new ConfirmConfig();
        config.SetTitle(Traductor.Traducir("formularioSolicitud.tituloEnviarSolicitud"));
        config.SetMessage(Traductor.Traducir("formularioSolicitud.preguntaEnviarSolicitud"));
        config.SetOkText(Traductor.Traducir("general.aceptar"));
        config.SetCancelText(Traductor.Traducir("general.cancelar"));
        config.PositiveButtonTextColor = Colors.Blue;
        config.NegativeButtonTextColor = Colors.Blue;

        bool answer = await UserDialogs.Instance.ConfirmAsync(config);

        return answer;
    }

    async Task<bool> PreguntaContinuarSinLocalizacion()
    { 
        ConfirmConfig config = new ConfirmConfig();
        config.SetTitle(Traductor.Traducir("formularioSolicitud.tituloContinuarSinLocalizacion"));
        config.SetMessage(Traductor.Traducir("formularioSolicitud.preguntaContinuarSinLocalizacion"));
        config.SetOkText(Traductor.Traducir("general.aceptar"));
        config.SetCancelText(Traductor.Traducir("general.cancelar"));

        bool answer = await UserDialogs.Instance.ConfirmAsync(config);

        return answer;
    }

    /// <summary>
    /// Returns true when the form may be sent. If a required field is empty, it marks the fields
    /// through NotificarCamposObligatorios, shows a toast and returns false.
    /// </summary>
    bool ComprobarCamposObligatoriosVacios()
    {
        if (CampoObligatorioNoInformado())
        {
            UtilidadesPresentacion.NotificarCamposObligatorios(this);
            UtilidadesDialogos.Toast(Traductor.Traducir("formularioSolicitud.camposObligatoriosNoInformados"));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true at the first empty required field, checking subject, description and location
    /// before the free attributes.
    /// </summary>
    bool CampoObligatorioNoInformado()
    {
        if (ObligatorioAsunto && string.IsNullOrWhiteSpace(Asunto))
        {
            return true;
        }
        if (ObligatorioDescripcion && string.IsNullOrWhiteSpace(Descripcion))
        {
            return true;
        }
        if (ObligatorioUbicacion && string.IsNullOrWhiteSpace(Ubicacion))
        {
            return true;
        }
        if (ListaAtributosLibres is not null)
        {
            foreach (AtributoLibre atributo in ListaAtributosLibres)
            {
                // Required free attributes only block sending in Alta.
                if (atributo.CampoObligatorio() && string.IsNullOrWhiteSpace(atributo.Valor) && Operacion == OperacionFicha.Alta)
                {
                    // When the configured version is at or above VERSION_RENROTIX_12_6, only
                    // required attributes whose tab reference is "SOLICITUD_SOLAPA1" block
                    // sending. Below that version, any required attribute with a grouping name
                    // blocks.
                    if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                    {
                        if ("SOLICITUD_SOLAPA1".Equals(atributo.ReferenciaSolapa))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (atributo.NombreAgrupacion is not null)//SI NO HAY AGRUPACION, DA IGUAL SI TIENE ATRIBUTO OBLIGATORIO, NO SE PUEDE ENVIAR
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Opens the code reader, which calls LeerQR through CodigoLeido. Only LectorCodigoException is
    /// handled here, and clicks are re-enabled in the finally block.
    /// </summary>
    private async Task AbrirLectorQR()
    {
        if (!CanClick())
        {
            return;
        }

        try
        {
            DisableClick();
            LectorCodigo lectorCodigo = new LectorCodigo() { CodigoLeido = LeerQR };
            await lectorCodigo.AbrirLectorAsync();
        }
        catch (LectorCodigoException exception)
        {
            TratarExcepcion(exception, "Error al AbrirLectorQR.");
        }
        finally
        {
            EnableClick();

        }
    }

    /// <summary>
    /// Resolves a scanned code into property, zone and element. Each result replaces the current
    /// value, and a null result also hides its row.
    /// </summary>
    private async Task LeerQR(string codigoQR)
    {
        ServicioQR servicioQR = new();
        try
        {
            // The using declaration closes the loading dialog when the try block ends, including
            // before the catch runs.
            using var dialogoCargando = UserDialogs.Instance.Loading(Traductor.Traducir("general.cargando"));
            (Espacio inmueble, Zona zona, Objeto elemento) = await servicioQR.LeerQR(codigoQR);

            Inmueble = inmueble;
            MostrarInmueble = inmueble != null;

            Zona = zona;
            MostrarZona = zona != null;

            Elemento = elemento;
            MostrarElemento = elemento != null;
        }
        catch (Exception e)
        {
            TratarExcepcion(e, "Error al LeerQR.");
        }
    }

    public async Task SeleccionarImagen(ImagenCarrousel imagenCarrousel)
    {
        if (imagenCarrousel is not null && imagenCarrousel.Imagen is not null)
        {
            // The viewer opens in editable mode for Alta and Modificacion, and read-only
            // otherwise.
            await CarrouselImagenes.AbrirVisualizador(imagenCarrousel, Operacion == OperacionFicha.Alta || Operacion == OperacionFicha.Modificacion).SafeFireAndForget(false);
        }
    }

    void AbrirPopupRecepcionarSolicitud()
    {
        // Nothing happens while a click is in progress or when the receive popup is already on
        // top.
        if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(PopupRecepcionarVista)))
        {
            try
            {
                DisableClick();
                // The popup gets the request id, the list-reload callback and
                // CargarDatosFichaSolicitud, so it can push an updated request back into this
                // form. The host page is the NavigationPage's current page, or null if the main
                // page is not a NavigationPage.
                BasePopup.PushPopup(new PopupRecepcionarVista(IdSolicitud, FuncRecargarListaMisSolicitudes, CargarDatosFichaSolicitud), (Application.Current.MainPage as NavigationPage)?.CurrentPage);
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al abrir PopupRecepcionar.");
            }
            finally
            {
                EnableClick();
            }
        }
    }

    /// <summary>
    /// Reapplies a request handed back by the popup, running visibility and then data in the same
    /// order as CargarDatosFicha. A null request keeps the current data.
    /// </summary>
    private void CargarDatosFichaSolicitud(Solicitud solicitud)
    {
        MostrarCargando = true;
        if (solicitud is not null)
        {
             Solicitud = solicitud;
            Servicio = solicitud.Servicio;

            VisibilidadCamposFicha();
            InformarDatosFicha();
        }
        MostrarCargando = false;
    }
    #endregion COMMANDS
}
