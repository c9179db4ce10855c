/*
 * Backs the detail screen of one OT: it loads the OT from the device or the server, copies its
 * values into bindable properties and works out which buttons to show from stored flags and the
 * user's permitted actions. CargarOTAsync loads the sub-state list, fetches the OT and passes it
 * to CargarDatosFichaOTYCelda, which stores it in InterfazOT, asks for the OT list to reload and
 * then fills the screen through CargarDatosFichaOT. OldOT reads the stored OT back from
 * InterfazOT, and the tracked setters compare the screen's new values against it to raise
 * OTModificada. OTModificada and PendienteSincronizar together decide whether the save or the
 * upload button is shown.
 */
using RenleZa.Nucleo;
using RenleZa.Recursos.Diccionario;
using RenleZa.Nucleo.Utilidades;
using Microsoft.Maui.Controls;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using System.Collections.ObjectModel;
using MoreLinq;
using Newtonsoft.Json;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using Microsoft.Maui.Devices.Sensors;
using CommunityToolkit.Maui.Views;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using RenleZa.Nucleo.Elementos;
using Microsoft.Maui.Graphics.Text;
using ZXing.Net.Maui.Controls;
using Font = Microsoft.Maui.Graphics.Font;
using Rect = Microsoft.Maui.Graphics.Rect;
using RenleZa.Presentacion.Interfaz;
using static RenleZa.Nucleo.Constantes;
using RenleZa.Presentacion.Interfaz.ot2;
using Microsoft.Maui.Controls.Shapes;
using System.Reactive;

namespace RenleZa.Presentacion.ModeloVista.ot2
{
    public partial class FichaOTModeloVista : BaseModeloVista
    {
        #region Variables

        private bool _BotonExpander;
        public bool BotonExpander { get { return _BotonExpander; } set { SetValue(ref _BotonExpander, value); } }

        /// <summary>
        /// Starts as OperacionFicha.ENTRADA until something assigns another operation.
        /// </summary>
        private OperacionFicha _Operacion = OperacionFicha.ENTRADA;
        public OperacionFicha Operacion
        {
            get { return _Operacion; }
            set
            {
                SetValue(ref _Operacion, value);
            }
        }

        #endregion

        /// <summary>
        /// Public field holding the OT shown on screen and its Id. It must be set before
        /// CargarOTAsync or any tracked setter runs, because OldOT and the load read it with no
        /// null check.
        /// </summary>
        public InterfazOT InterfazOT;

        /// <summary>
        /// Reads InterfazOT each time, so it always gives the OT last passed to SetOT, not the
        /// values currently on screen. The tracked setters (ComentariosTecnico, Objeto, Material,
        /// OTSubestado) compare against this to decide whether the user changed something.
        /// </summary>
        private OT OldOT { get { return InterfazOT.GetOT(); } }

        // OJO, El orden de asignación es muy importante.
        private async Task CargarDatosFichaOTYCelda(OT ot)
        {
            // Stored first so that, while CargarDatosFichaOT assigns properties, OldOT already
            // returns this same OT and the tracked setters compare the incoming values against it.
            InterfazOT.SetOT(ot);
            // The list reload is started and not awaited, so it runs while the screen is being
            // filled. The null-conditional skips it when no callback is set.
            InterfazOT.FuncRecargarListaMisOTs?.Invoke().SafeFireAndForget(false);

            await CargarDatosFichaOT(ot);
        }

        /// <summary>
        /// Reads the order the screen was opened with: from the device when it is held locally,
        /// otherwise from the server, and shows it.
        /// </summary>
        private async Task CargarOTAsync()
        {
            // A new service instance is created for each load.
            Negocio.Servicio.ot2.ServicioOT servicioOT = new Negocio.Servicio.ot2.ServicioOT();
            // Its setter also raises a change for CommandAbrirVistaOtTrazas, so the bound command
            // is read again while the load runs; the finally block always sets it back to false.
            MostrarCargando = true;
            try
            {
                // Loaded before the OT is fetched. CargarDatosFichaOT reloads the list only when
                // it is still null, so a normal load fetches it once.
                await CargarValoresListaOtSubestados();

                // EnLocal chooses the source, and both calls cast InterfazOT.Id to long. An OT
                // held locally is read from the device and never from the server.
                OT ot = EnLocal
                    ? await servicioOT.ObtenerOTLocal((long)InterfazOT.Id).CheckFire(VistaCancellationToken)
                    : await servicioOT.ObtenerOTServidor((long)InterfazOT.Id).CheckFire(VistaCancellationToken);

                await CargarDatosFichaOTYCelda(ot);
            }
            catch (Exception excepcion)
            {
                // Any failure, whether in the fetch or later while filling the screen, ends up
                // here. Properties assigned before the failure keep their new values.
                TratarExcepcion(excepcion, "Error al cargar la OT.");
            }
            finally
            {
                MostrarCargando = false;
            }
        }

        /// <summary>
        /// Fills every field and tab of the screen from the order, then sets the buttons for its
        /// state. The values the tab loaders read (EsRutinaria, the movement type) go first.
        /// Loading is not an edit, so OTModificada ends false.
        /// </summary>
        private async Task CargarDatosFichaOT(OT ot)
        {
            // Guard for callers that reach this method without going through CargarOTAsync.
            if (ListaOtSubestados == null)
                await CargarValoresListaOtSubestados();

            Asignable = ot.Asignable;
            EsRutinaria = ot.Rutinaria;
            DiasToleranciaPeriodo = ot.DiasToleranciaPeriodo;
            NombreZona = ot.NombreZona;
            IdUsuarioTecnicoResponsable = ot.IdUsuarioTecnicoResponsable;
            SiglasUsuarioTecnicoResponsable = ot.SiglasUsuarioTecnicoResponsable;
            IdTipoMovimiento = ot.IdTipoMovimiento;
            NombreTipoMovimiento = ot.NombreTipoMovimiento;
            IdSubtipoMovimiento = ot.IdSubtipoMovimiento;
            NombreSubtipoMovimiento = ot.NombreSubtipoMovimiento;
            CodigoDivisa = ot.CodigoDivisa;
            ZonaObligatoriaFinCerrarCumpl = ot.ZonaObligatoriaCerFinCum;

            CargarDatosSolapaOTGeneral(ot);
            // Each collection that is null on the OT is replaced by an empty list, so every tab
            // loader always receives a non-null list and shows an empty tab rather than failing.
            CargarDatosSolapaOTTareas(ot.OTTareas ?? new List<OTTarea>());
            CargarDatosSolapaOTAplicarA(ot.OTOperaciones ?? new List<OTOperacion>());
            CargarDatosSolapaOTDocumentos(ot.Documentos ?? new List<Documento>());
            CargarDatosSolapaOTDocumentosGama(ot.DocumentosGama ?? new List<Documento>());
            CargarDatosSolapaOTRegistroHorasTecnico(ot.OTRegistrosHorasTecnicos ?? new List<OTRegistroHorasTecnico>());
            CargarDatosSolapaOTObjetos(ot.OTObjetos ?? new List<Objeto>());
            CargarDatosSolapaOTMateriales(ot.OTMateriales ?? new List<OTMaterial>());
            CargarDatosSolapaOTAtributosLibres(ot.AtributosLibres ?? new List<AtributoLibre>());
            CargarDatosVistaTrazas(ot.OTTrazas ?? new List<OTTraza>());

            // Runs only after all tabs have been filled, so it sees the complete state of the
            // screen.
            PostCargarDatosFichaOT();

            // Must stay last. Any tracked setter that flagged a change while the screen was being
            // filled is undone here, and the OTModificada setter also hides the save button.
            OTModificada = false;
        }

        /// <summary>
        /// Drives the upload button together with OTModificada. For example, with
        /// PendienteSincronizar true and OTModificada false the button shows; once an edit sets
        /// OTModificada true, the button is hidden until PendienteSincronizar is assigned again.
        /// </summary>
        private bool _PendienteSincronizar;
        public bool PendienteSincronizar
        {
            get { return _PendienteSincronizar; }
            set
            {
                SetValue(ref _PendienteSincronizar, value);
                // Computed after SetValue, so it uses the current value of OTModificada.
                MostrarBotonSubir = (value && !OTModificada);
                OnPropertyChanged(nameof(CommandSubirOT));
            }
        }

        /// <summary>
        /// The save button always mirrors this flag. The upload button can only be switched off
        /// here and never back on, so clearing OTModificada does not bring the upload button back
        /// by itself.
        /// </summary>
        private bool _OTModificada;
        public bool OTModificada
        {
            get { return _OTModificada; }
            set
            {
                SetValue(ref _OTModificada, value);
                MostrarBotonGuardar = value;
                MostrarBotonSubir = MostrarBotonSubir && !value;
                OnPropertyChanged(nameof(CommandGuardarOT));
            }
        }

        private bool _Asignable;
        public bool Asignable
        {
            get { return _Asignable; }
            set { SetValue(ref _Asignable, value); }
        }

        /// <summary>
        /// False by default, so CargarOTAsync reads from the server unless this is set to true
        /// beforehand.
        /// </summary>
        private bool _EnLocal = false;
        public bool EnLocal
        {
            get { return _EnLocal; }
            set { SetValue(ref _EnLocal, value); }
        }

        private bool _PermiteCrearTareas;
        public bool PermiteCrearTareas
        {
            get { return _PermiteCrearTareas; }
            set { SetValue(ref _PermiteCrearTareas, value); }
        }

        private string _TituloFicha;
        public string TituloFicha
        {
            get { return _TituloFicha; }
            set { SetValue(ref _TituloFicha, value); }
        }

        private int _SolapaSeleccionada;
        /// <summary>
        /// Its setter goes through OnPropertyChangeSolapaPantalla, which stores the index and
        /// raises the change notification.
        /// </summary>
        public int SolapaSeleccionada
        {
            get { return _SolapaSeleccionada; }
            set { OnPropertyChangeSolapaPantalla(value); }
        }

        private void OnPropertyChangeSolapaPantalla(int value)
        {
            SetValue(ref _SolapaSeleccionada, value);
            switch (value)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 6:
                    break;
                case 7:
                    break;
                case 8:
                    break;
            }
        }

        /// <summary>
        /// Also raises a change for CommandAbrirVistaOtTrazas, so bindings read that command again
        /// each time the loading state changes.
        /// </summary>
        public bool MostrarCargando
        {
            get { return _MostrarCargando; }
            set
            {
                SetValue(ref _MostrarCargando, value);
                OnPropertyChanged(nameof(CommandAbrirVistaOtTrazas));
            }
        }

        private bool _MostrarBotonera;
        /// <summary>
        /// True only when the stored flag is set and at least one of the assign, start, stop,
        /// finish or close buttons is visible; the unassign, upload and save buttons do not count.
        /// For example, if the stored flag is true and only the stop flag is set, but the user
        /// lacks ACCION_APP_OT_2_PARAR_OT, MostrarBotonParar reads false and the button bar stays
        /// hidden.
        /// </summary>
        public bool MostrarBotonera
        { get => (_MostrarBotonera && (MostrarBotonAsignar || MostrarBotonIniciar || MostrarBotonParar || MostrarBotonFinalizar || MostrarBotonCerrar)); set => SetValue(ref _MostrarBotonera, value); }

        private bool _MostrarBotonAsignar;
        /// <summary>
        /// Each of the five buttons counted by MostrarBotonera raises its change in its setter, so
        /// the bar is re-evaluated whenever one of them changes.
        /// </summary>
        public bool MostrarBotonAsignar { get => _MostrarBotonAsignar; set { SetValue(ref _MostrarBotonAsignar, value); OnPropertyChanged(nameof(MostrarBotonera)); } }

        private bool _MostrarBotonIniciar;
        public bool MostrarBotonIniciar { get => _MostrarBotonIniciar; set { SetValue(ref _MostrarBotonIniciar, value); OnPropertyChanged(nameof(MostrarBotonera)); } }

        private bool _MostrarBotonParar;
        /// <summary>
        /// The permission is checked on every read, not when the value is set. A change in the
        /// user's actions is therefore only seen when some notification makes the binding read the
        /// property again.
        /// </summary>
        public bool MostrarBotonParar { get => _MostrarBotonParar && UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT_2_PARAR_OT); set { SetValue(ref _MostrarBotonParar, value); OnPropertyChanged(nameof(MostrarBotonera)); } }

        private bool _MostrarBotonFinalizar;
        public bool MostrarBotonFinalizar { get => _MostrarBotonFinalizar && UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT_2_FINALIZAR_OT); set { SetValue(ref _MostrarBotonFinalizar, value); OnPropertyChanged(nameof(MostrarBotonera)); } }

        private bool _MostrarBotonCerrar;
        public bool MostrarBotonCerrar { get => _MostrarBotonCerrar && UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT_2_CERRAR_OT); set { SetValue(ref _MostrarBotonCerrar, value); OnPropertyChanged(nameof(MostrarBotonera)); } }

        private bool _MostrarBotonDesasignar;
        /// <summary>
        /// Not counted by MostrarBotonera, so showing or hiding it never changes whether the button
        /// bar is visible.
        /// </summary>
        public bool MostrarBotonDesasignar { get => _MostrarBotonDesasignar; set { SetValue(ref _MostrarBotonDesasignar, value); } }

        private bool _MostrarBotonSubir;
        /// <summary>
        /// Raises a change for CommandSubirOT so the bound command is read again along with its
        /// visibility.
        /// </summary>
        public bool MostrarBotonSubir { get => _MostrarBotonSubir; set { SetValue(ref _MostrarBotonSubir, value); OnPropertyChanged(nameof(CommandSubirOT)); } }

        private bool _MostrarBotonGuardar;
        public bool MostrarBotonGuardar { get => _MostrarBotonGuardar; set { SetValue(ref _MostrarBotonGuardar, value); OnPropertyChanged(nameof(CommandGuardarOT)); } }

        public event EventHandler ForceUpdateSizeEventExpanderFicha;


        #region Datos

        // Información de la OT

        private long? _Id;
        public long? Id { get { return _Id; } set { SetValue(ref _Id, value); } }                                              // Id
        private string _Asunto;
        public string Asunto { get { return _Asunto; } set { SetValue(ref _Asunto, value); } }                                 // Asunto     
        private EstadoOT _Estado;
        public EstadoOT EstadoOT { get { return _Estado; } set { SetValue(ref _Estado, value); } }                             // Estado        
        /// <summary>
        /// For an OT where EsRutinaria is true, this is the translated "categoriaOT.rutinas" text;
        /// otherwise it is the request type's name, or null when SolicitudTipo is null. The
        /// SolicitudTipo setter raises its change.
        /// </summary>
        public string TipoOT { get { if (EsRutinaria) return Traductor.Traducir("categoriaOT.rutinas"); else return SolicitudTipo?.Nombre; } }
        private SolicitudTipo _SolicitudTipo;
        public SolicitudTipo SolicitudTipo { get { return _SolicitudTipo; } set { SetValue(ref _SolicitudTipo, value); OnPropertyChanged(nameof(TipoOT)); } }
        private Prioridad _Prioridad;
        public Prioridad Prioridad { get { return _Prioridad; } set { SetValue(ref _Prioridad, value); } }                      // Prioridad  
        private string _Periodicidad;
        public string Periodicidad { get { return _Periodicidad; } set { SetValue(ref _Periodicidad, value); } }                // Periodicidad  
        private DateTime? _FechaCreacion;
        public DateTime? FechaCreacion { get { return _FechaCreacion; } set { SetValue(ref _FechaCreacion, value); } }          // Fecha de creación
        private DateTime? _FechaInicioPrevista;
        public DateTime? FechaInicioPrevista { get { return _FechaInicioPrevista; } set { SetValue(ref _FechaInicioPrevista, value); } }   // Fecha inicio prevista
        private DateTime? _FechaFinPrevista;
        public DateTime? FechaFinPrevista { get { return _FechaFinPrevista; } set { SetValue(ref _FechaFinPrevista, value); } } // Fecha fin prevista
        private long? _IdTipoServicio;
        public long? IdTipoServicio { get { return _IdTipoServicio; } set { SetValue(ref _IdTipoServicio, value); } }           //Id tipo de servicio     
        private string _TipoServicio;
        public string TipoServicio { get { return _TipoServicio; } set { SetValue(ref _TipoServicio, value); } }                //Tipo de servicio          
        private string _Observaciones;
        public string Observaciones { get { return _Observaciones; } set { SetValue(ref _Observaciones, value); } }             // Observaciones  
        private long? _IdEspacio;
        public long? IdEspacio { get { return _IdEspacio; } set { SetValue(ref _IdEspacio, value); } }                          // Id del espacio donde se ha creado la OT
        private string _NombreIdentificadorEspacio;
        public string NombreIdentificadorEspacio { get { return _NombreIdentificadorEspacio; } set { SetValue(ref _NombreIdentificadorEspacio, value); } }   // Nombre e identificador del espacio donde se ha creado la OT
        private long? _IdZona;
        public long? IdZona { get { return _IdZona; } set { SetValue(ref _IdZona, value); } }                                   // Id de la zona relacionada con el espacio donde se ha creado la OT
        private string _NombreZona;
        public string NombreZona { get { return _NombreZona; } set { SetValue(ref _NombreZona, value); } }                      // Nombre de la zona relacionada con el espacio donde se ha creado la OT      
        private string _NombreIdentificadorZona;
        public string NombreIdentificadorZona { get { return _NombreIdentificadorZona; } set { SetValue(ref _NombreIdentificadorZona, value); } }  // Nombre e identificador de la zona donde se ha creado la OT
        private string _NombreProveedor;
        public string NombreProveedor { get { return _NombreProveedor; } set { SetValue(ref _NombreProveedor, value); } }         //Nombre de Proveedor
        private long? _IdGrupoTecnicos;
        public long? IdGrupoTecnicos { get { return _IdGrupoTecnicos; } set { SetValue(ref _IdGrupoTecnicos, value); } }         //Grupo de técnicos asignados a la OT 
        private string _NombreGrupoTecnicos;
        public string NombreGrupoTecnicos { get { return _NombreGrupoTecnicos; } set { SetValue(ref _NombreGrupoTecnicos, value); } } // Nombre del Grupo de técnicos    
        private string _ComentariosGestor;
        public string ComentariosGestor { get { return _ComentariosGestor; } set { SetValue(ref _ComentariosGestor, value); } } //ComentariosGestor  
        private string _ComentariosResponsable;
        public string ComentariosResponsable { get { return _ComentariosResponsable; } set { SetValue(ref _ComentariosResponsable, value); } } //ComentariosResponsable                

        //Técnico que descarga la OT

        private long? _IdTecnicoResponsable;
        public long? IdTecnicoResponsable { get { return _IdTecnicoResponsable; } set { SetValue(ref _IdTecnicoResponsable, value); } }         // Id del técnico que va a realizar la OT
        private string _NombreTecnicoResponsable;
        public string NombreTecnicoResponsable { get { return _NombreTecnicoResponsable; } set { SetValue(ref _NombreTecnicoResponsable, value); } }          // Nombre del técnico que va a realizar la OT      
        private long? _IdUsuarioTecnicoResponsable;
        public long? IdUsuarioTecnicoResponsable { get { return _IdUsuarioTecnicoResponsable; } set { SetValue(ref _IdUsuarioTecnicoResponsable, value); } } // Id del usuario del técnico que va a realizar la OT 
        private string _SiglasUsuarioTecnicoResponsable;
        public string SiglasUsuarioTecnicoResponsable { get { return _SiglasUsuarioTecnicoResponsable; } set { SetValue(ref _SiglasUsuarioTecnicoResponsable, value); } } // Siglas del usuario del técnico que va a realizar la OT
        private string _ComentariosTecnico;
        /// <summary>
        /// Uses ordinal string.Equals, so null and an empty string count as different. A stored
        /// null comment that the user types into and then clears to "" still marks the OT as
        /// modified. The flag is only ever set to true here.
        /// </summary>
        public string ComentariosTecnico { get { return _ComentariosTecnico; } set { if (!string.Equals(value, OldOT.ComentariosTecnico)) OTModificada = true; SetValue(ref _ComentariosTecnico, value); } }            //ComentariosTecnico

        // Resumen de la OT

        private DateTime? _FechaInicioReal;
        public DateTime? FechaInicioReal { get { return _FechaInicioReal; } set { SetValue(ref _FechaInicioReal, value); } } // Fecha del momento en que se empiezó a realizar la OT     
        private DateTime? _FechaFinReal;
        public DateTime? FechaFinReal { get { return _FechaFinReal; } set { SetValue(ref _FechaFinReal, value); } } // Fecha del momento en que finalizó de realizar la OT        
        private double _TotalMinutos;
        public double TotalMinutos { get { return _TotalMinutos; } set { SetValue(ref _TotalMinutos, value); } }    // Total de minutos trabajados
        private Objeto _Objeto;
        public Objeto Objeto
        {
            get { return _Objeto; }
            set
            {
                // Only the first object of the stored OT is compared, and only when MasDeUnObjeto
                // is false; null or true skips the check. The OT counts as modified when an Id
                // appears where there was none, disappears, or changes. For example, stored Id 5
                // and new Id 7 flags a change, while a stored object with no Id and a new null
                // object does not.
                var objeto = OldOT.OTObjetos?.FirstOrDefault();

                if (MasDeUnObjeto is not null && !MasDeUnObjeto.Value && ((objeto is null || !objeto.Id.HasValue) && value is not null && value.Id.HasValue || (objeto is not null && objeto.Id.HasValue) && (value is null || !value.Id.HasValue) || (objeto is not null && objeto.Id.HasValue) && !objeto.Id.Equals(value?.Id)))
                    OTModificada = true;

                SetValue(ref _Objeto, value);
            }
        }

        private InterfazMaterial _Material;
        public InterfazMaterial Material
        {
            get { return _Material; }
            set
            {
                var material = OldOT.OTMateriales?.FirstOrDefault();

                // The same rule as for Objeto, applied to the first stored material and gated by
                // MasDeUnMaterial. The InterfazMaterial value is matched to the stored OTMaterial
                // by Id only.
                if (MasDeUnMaterial is not null && !MasDeUnMaterial.Value && ((material is null || !material.Id.HasValue) && value is not null && value.Id.HasValue || (material is not null && material.Id.HasValue) && (value is null || !value.Id.HasValue) || (material is not null && material.Id.HasValue) && !material.Id.Equals(value?.Id)))
                    OTModificada = true;

                SetValue(ref _Material, value);
            }
        }

        /// <summary>
        /// Being nullable matters: null turns off change tracking in the Objeto setter exactly as
        /// true does.
        /// </summary>
        public bool? MasDeUnObjeto { get => _MasDeUnObjeto; set => SetValue(ref _MasDeUnObjeto, value); }

        public bool? MasDeUnMaterial { get => _MasDeUnMaterial; set => SetValue(ref _MasDeUnMaterial, value); }


        private bool _FondoCampoObjetoGris;
        public bool FondoCampoObjetoGris { get => _FondoCampoObjetoGris; set => SetValue(ref _FondoCampoObjetoGris, value); }

        private bool _PermiteModificarCampoObjeto;
        public bool PermiteModificarCampoObjeto { get => _PermiteModificarCampoObjeto; set => SetValue(ref _PermiteModificarCampoObjeto, value); }

        private long? _IdFamilia;
        public long? IdFamilia { get { return _IdFamilia; } set { SetValue(ref _IdFamilia, value); } }

        private string _NombreFamilia;
        public string NombreFamilia { get { return _NombreFamilia; } set { SetValue(ref _NombreFamilia, value); } }

        private string _NombreRecursivoFamilia;
        public string NombreRecursivoFamilia { get { return _NombreRecursivoFamilia; } set { SetValue(ref _NombreRecursivoFamilia, value); } }

        private Location _Localizacion;
        public Location Localizacion { get { return _Localizacion; } set { SetValue(ref _Localizacion, value); } }

        private long? _IdEstadoFinalizacionOT;
        public long? IdEstadoFinalizacionOT { get { return _IdEstadoFinalizacionOT; } set { SetValue(ref _IdEstadoFinalizacionOT, value); } }   // Id del cierre realizado a la OT
        private string _NombreEstadoFinalizacionOT;
        public string NombreEstadoFinalizacionOT { get { return _NombreEstadoFinalizacionOT; } set { SetValue(ref _NombreEstadoFinalizacionOT, value); } }   // Nombre del cierre realizado a la OT   

        private ObservableCollection<OTSubestado> _ListaOtSubestados;
        public ObservableCollection<OTSubestado> ListaOtSubestados { get => _ListaOtSubestados; set => SetValue(ref _ListaOtSubestados, value); }

        private OTSubestado _OTSubestado;
        public OTSubestado OTSubestado
        {
            get { return _OTSubestado; }
            set
            {
                // Like the other tracked setters, this one only ever sets OTModificada to true.
                // Selecting the stored sub-state again, or none when the order has none, leaves
                // the modified flag as it is.
                var oldSubestado = OldOT.OTSubestado;

                // object.Equals compares the boxed long? values, so a stored Id 3 and a new Id 3
                // count as equal and raise no flag. A stored Id 3 with a null value does set the
                // flag.
                if (!(value is null && (oldSubestado is null || !oldSubestado.Id.HasValue)) && !object.Equals(value?.Id, oldSubestado?.Id))
                    OTModificada = true;

                // An entry whose Id is empty is stored as null, so the bound property never holds
                // an entry without an Id.
                SetValue(ref _OTSubestado, value is null || !value.Id.HasValue ? null : value);
            }
        }

        /// <summary>
        /// Needs the enabled flag, one of the two basic technician-assignment actions, and a server
        /// version at least VERSION_RENROTIX_12_6. Otherwise the selector stays disabled whatever
        /// the flag holds.
        /// </summary>
        public bool ActivarSeleccionableAsignarTecnicoOTBasico
        {
            get
            {
                return
                    _ActivarSeleccionableAsignarTecnicoOTBasico &&
                    (UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT2_ASIGNAR_TECNICO_OT_NO_DESCARGADA) || UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT2_ASIGNAR_TECNICO_OT_BASICO))
                    && UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, VERSION_RENROTIX_12_6);
            }
            set => SetValue(ref _ActivarSeleccionableAsignarTecnicoOTBasico, value);
        }
        /// <summary>
        /// The same three-part rule as the basic selector, except that it checks the two full and
        /// advanced technician-assignment actions.
        /// </summary>
        public bool ActivarSeleccionableAsignarTecnicoOTAvanzado
        {
            get
            {
                return
                    _ActivarSeleccionableAsignarTecnicoOTAvanzado &&
                    (UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT2_ASIGNAR_TECNICO_OT) || UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT2_ASIGNAR_TECNICO_OT_AVANZADO))
                    && UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, VERSION_RENROTIX_12_6);
            }
            set => SetValue(ref _ActivarSeleccionableAsignarTecnicoOTAvanzado, value);
        }

        public bool MostrarCamposOTNoRutinariaOProgramada { get => _MostrarCamposOTNoRutinariaOProgramada; set => SetValue(ref _MostrarCamposOTNoRutinariaOProgramada, value); }

        private bool _MostrarFechaCreacion;
        public bool MostrarFechaCreacion { get => _MostrarFechaCreacion; set => SetValue(ref _MostrarFechaCreacion, value); }

        /// <summary>
        /// The stored flag is combined, on each read, with the
        /// ACCION_APP_OT_2_CREAR_OT_NO_PROGRAMADA permission.
        /// </summary>
        public bool MostrarBotonCrearOtNoProgramada { get => _MostrarBotonCrearOtNoProgramada && UtilidadesSeguridad.UsuarioTieneAccion(ACCION_APP_OT_2_CREAR_OT_NO_PROGRAMADA); set => SetValue(ref _MostrarBotonCrearOtNoProgramada, value); }

        private bool _ModificacionCamposSeleccionablesOTsProgramadas;
        /// <summary>
        /// Editing selectable fields of scheduled orders is also limited to servers at
        /// VERSION_RENROTIX_12_6 or later.
        /// </summary>
        public bool ModificacionCamposSeleccionablesOTsProgramadas { get => _ModificacionCamposSeleccionablesOTsProgramadas && UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, VERSION_RENROTIX_12_6); set => SetValue(ref _ModificacionCamposSeleccionablesOTsProgramadas, value); }
        private bool _ModificacionCamposSeleccionablesOTsNoProgramadas;

        private long? _DiasToleranciaPeriodo;

        #endregion

        #region Tareas
        private bool _MostrarPestanaTareas;

        /// <summary>
        /// Read through EsRutinaria by TipoOT, and set from ot.Rutinaria before the tab loaders
        /// run.
        /// </summary>
        private bool _EsRutinaria;

        private bool _MostrarBotonAnadirTarea;

        private bool _ActivarListaOtSubestado;

        private ObservableCollection<InterfazTarea> _Tareas;

        private bool _TareasVacia;

        /// <summary>
        /// A plain field not wrapped by SetValue, so changing it raises no property-change
        /// notification.
        /// </summary>
        private bool CargandoTareas;

        #endregion

        #region Registro de horas

        private bool _RegistrosHorasTecnicoVacia;
        
        /// <summary>
        /// These movement-type fields are set in CargarDatosFichaOT before any tab loader runs, so
        /// the loaders can read them.
        /// </summary>
        private long? _IdTipoMovimiento;

        private string _NombreTipoMovimiento;

        private long? _IdSubtipoMovimiento;

        private string _NombreSubtipoMovimiento;

        private string _CodigoDivisa;

        #endregion

        #region Aqui A

        private bool _MostrarPestanaAplicaA;

        private ObservableCollectionFast<OTOperacion> _ListaAplicaA;

        private bool _ListaAplicaAVacia;
        #endregion

        #region Pestaña documentos

        private bool _MostrarPestanaDocumentos;

        private ObservableCollectionFast<InterfazClasificacionDocumento> _DocumentosClasificados;

        private bool _MostrarBotoneraDocumentos;

        #endregion

        #region Pestaña documentos GAMA
        private bool _MostrarPestanaDocumentosGama;

        private ObservableCollectionFast<InterfazClasificacionDocumento> _DocumentosGamaClasificados;
        #endregion

        #region Pestaña de técnicos
        private bool _MostrarPestanaTecnicos;

        private bool _MostrarBotonAnadirRegistroHoraTecnico;

        private bool CargandoRegistroHorasTecnicos;

        private ObservableCollection<InterfazRegistroHorasTecnico> _RegistrosHorasTecnicos;

        /// <summary>
        /// A plain List rather than an ObservableCollection, so adding to or removing from it
        /// raises no collection-change notification.
        /// </summary>
        private List<OTRegistroHorasTecnico> _RegistrosHorasTecnicosEliminados;

        private bool _RegistrosHorasTecnicosVacio;
        #endregion

        #region Pestaña objetos

        private bool _MostrarPestanaObjetos;

        private ObservableCollection<Objeto> _Objetos;

        /// <summary>
        /// A plain List, like the other lists in this class, so no binding is told when it changes.
        /// </summary>
        private List<Objeto> _ObjetosEliminados;

        private bool _ObjetosVacio;

        bool _MostrarBotoneraObjetos;

        #endregion

        #region Pestaña de Materiales

        private bool _MostrarPestanaMateriales;

        private bool _MostrarBotoneraMateriales;

        private ObservableCollection<InterfazMaterial> _Materiales;

        private string _TotalPrecioMateriales;

        /// <summary>
        /// A plain List that raises no collection-change notification when its contents change.
        /// </summary>
        private List<OTMaterial> _MaterialesEliminados;

        private bool CargandoMateriales;

        private bool _MaterialesVacio;

        #endregion

        #region Pestaña de atributos libres

        private bool _MostrarPestanaAtributosLibres;

        /// <summary>
        /// A plain List, so replacing its contents does not notify the UI by itself.
        /// </summary>
        private List<AtributoLibre> _AtributosLibres;

        #endregion

        #region Trazas

        private ObservableCollectionFast<OTTraza> _ListaTrazas;

        private bool _TrazasVacia;
        #endregion
    }
}
