using System.Collections.ObjectModel;
using System.Windows.Input;
using Controls.UserDialogs.Maui;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.ModeloVista.Elemento;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using RenleZa.Recursos.Diccionario;
using RenleZa.Negocio.Servicio.ot2;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT {
    /// <summary>
    /// Popup model for creating, editing or deleting one technician hours record of a work order.
    /// It works on the order's own record lists, so every accepted change is applied to them
    /// directly and the order is marked as modified.
    /// </summary>
    public class PopupRegistroHorasTecnicoModeloVista : BaseModeloVista {
        #region Atributos
        // Listas
        private readonly InterfazRegistroHorasTecnico InterfazRegistroHorasTecnico;
        /// <summary>
        /// This is the order's list of records, shared with FichaOTModeloVista. Adding or removing
        /// here changes the order itself.
        /// </summary>
        private readonly Collection<InterfazRegistroHorasTecnico> ListaRegistroHorasTecnico;
        /// <summary>
        /// Records that already have a server Id and are deleted go here, so they can be removed
        /// from the table later.
        /// </summary>
        private readonly List<OTRegistroHorasTecnico> ListaRegistroHorasTecnicoEliminados;

        // Campos
        private OperacionFicha _Operacion;
        private long? _Id;
        private long? _IdApp;
        private long? _Id_Ot;
        private long? _IdGrupoTecnicos;
        private string _Titulo;
        private bool? _EnLocal;
        private Operario? _Tecnico;
        private DateTime? _Fecha;
        private DateTime? _FechaInicioPrevista;
        private DateTime? _FechaInicioReal;
        private TipoHora _TipoHora;
        private TimeSpan? _HoraInicio;
        private TimeSpan? _HoraFin;
        private long? _TotalHoras;
        private long? _TotalMinutos;
        private bool? _MostrarPickerTecnicos = false;

        // Campos para vinculación grupo de técnicos
        private string? _IdTecnicoSeleccionado;
        private string? _NombreTecnicoSeleccionado;

        // Campos para saber si tiene que estar asociado a un tipo de hora
        private string? _IdTipoHoraSeleccionada;
        private string? _NombreTipoHoraSeleccionada;

        // Campo para saber desde donde se abre el Popup de RegistroHoraTecnico
        private bool _RegistroCumplimentadoAlFinalizarOCerrarOt;

        // Acciones
        private Action? _ClasificarRegistrosHorasTecnico;
        private Action MarcarModificadaAction;
        public Action? CargarTotalMinutos;

        // Levanta el objeto y setea sus propiedades
        public OperacionFicha Operacion { get => _Operacion; set => SetValue(ref _Operacion, value); }
        public long? Id { get => _Id; set => SetValue(ref _Id, value); }
        public long? IdApp { get => _IdApp; set => SetValue(ref _IdApp, value); }
        public long? Id_Ot { get => _Id_Ot; set => SetValue(ref _Id_Ot, value); }
        public long? IdGrupoTecnicos { get => _IdGrupoTecnicos; set => SetValue(ref _IdGrupoTecnicos, value); }
        public string? Titulo { get => _Titulo; set => SetValue(ref _Titulo, value); }
        public bool? EnLocal { get => _EnLocal; set => SetValue(ref _EnLocal, value); }
        public Operario? Tecnico { get => _Tecnico; set => SetValue(ref _Tecnico, value); }
        public DateTime? Fecha { get => _Fecha; set => SetValue(ref _Fecha, value); }
        /// <summary>
        /// Se usa para comprobar si la fecha seleccionada es valida >= que esta fecha.
        /// </summary>
        public DateTime? FechaInicioPrevista { get => _FechaInicioPrevista; set => SetValue(ref _FechaInicioPrevista, value); }
        /// <summary>
        /// Se usa para comprobar si la fecha seleccionada es valida >= que esta fecha.
        /// </summary>
        public DateTime? FechaInicioReal { get => _FechaInicioReal; set => SetValue(ref _FechaInicioReal, value); }
        public TipoHora TipoHora { get => _TipoHora; set => SetValue(ref _TipoHora, value); }
        public TimeSpan? HoraInicio {
            get => _HoraInicio;
            set {
                SetValue(ref _HoraInicio, value);

                // Se comprueba si la Hora de Inicio es mayor que la Hora de Fin, si es cierto no sigue comprobando los demás datos
                if (value > HoraFin) {
                    UtilidadesDialogos.Toast(Traductor.Traducir("popupRegistroHorasTecnico.error.franjaHoraria"));
                }
                else if (value != null && !EsFechaValida()) {
                    UtilidadesDialogos.Toast(Traductor.Traducir("popupRegistroHorasTecnico.error.fechaNoValida"));
                }
                else {
                    CalcularTotalHoras();
                }
            }
        }
        public TimeSpan? HoraFin {
            get => _HoraFin;
            set {
                SetValue(ref _HoraFin, value);

                // Se comprueba si la Hora de Fin es menor que la Hora de Inicio, si es cierto no sigue comprobando los demás datos
                if (value < HoraInicio) {
                    UtilidadesDialogos.Toast(Traductor.Traducir("popupRegistroHorasTecnico.error.franjaHoraria"));
                }
                else {
                    CalcularTotalHoras();
                }
            }
        }
        /// <summary>
        /// A null value is ignored. A negative value is stored as its absolute value. When the
        /// value really changes, the start and end times are cleared by NullificarHoras if they no
        /// longer match the typed total. Code that only wants to show a computed total writes
        /// _TotalHoras directly, so the times are kept.
        /// </summary>
        public long? TotalHoras {
            get => _TotalHoras;
            set {
                if (value == null) {
                    return;
                }

                // A notification is raised before storing, so the view refreshes even when
                // SetValue later sees no change.
                if (value < 0) {
                    value = Math.Abs(value.Value);
                    OnPropertyChanged(nameof(TotalHoras));
                }

                if (value != _TotalHoras) {
                    SetValue(ref _TotalHoras, value);
                    NullificarHoras();
                }
                else {
                    SetValue(ref _TotalHoras, value);
                }
            }
        }
        /// <summary>
        /// Same rules as TotalHoras: null is ignored, a negative value is stored as its absolute
        /// value, and a real change may clear the start and end times.
        /// </summary>
        public long? TotalMinutos {
            get => _TotalMinutos;
            set {
                if (value == null) {
                    return;
                }

                if (value < 0) {
                    value = Math.Abs(value.Value);
                    OnPropertyChanged(nameof(TotalMinutos));
                }

                if (value != _TotalMinutos) {
                    SetValue(ref _TotalMinutos, value);
                    NullificarHoras();
                }
                else {
                    SetValue(ref _TotalMinutos, value);
                }
            }
        }
        public bool? MostrarPickerTecnicos { get => _MostrarPickerTecnicos; set => SetValue(ref _MostrarPickerTecnicos, value); }
        public string? IdTecnicoSeleccionado { get => _IdTecnicoSeleccionado; set => SetValue(ref _IdTecnicoSeleccionado, value); }
        public string? NombreTecnicoSeleccionado { get => _NombreTecnicoSeleccionado; set => SetValue(ref _NombreTecnicoSeleccionado, value); }
        public string? IdTipoHoraSeleccionada { get => _IdTipoHoraSeleccionada; set => SetValue(ref _IdTipoHoraSeleccionada, value); }
        public string? NombreTipoHoraSeleccionada { get => _NombreTipoHoraSeleccionada; set => SetValue(ref _NombreTipoHoraSeleccionada, value); }
        public bool RegistroCumplimentadoAlFinalizarOCerrarOt { get => _RegistroCumplimentadoAlFinalizarOCerrarOt; set => SetValue(ref _RegistroCumplimentadoAlFinalizarOCerrarOt, value); }
        public Action ClasificarRegistrosHorasTecnico { get => _ClasificarRegistrosHorasTecnico; set => SetValue(ref _ClasificarRegistrosHorasTecnico, value); }

        // Comandos botones
        public ICommand CommandAplicar => new Microsoft.Maui.Controls.Command(Aplicar);
        public ICommand CommandAlta => new AsyncCommand(Alta);
        public ICommand CommandAbrirSelectorTecnico => new Microsoft.Maui.Controls.Command(AbrirSelectorTecnico);
        public ICommand CommandAbrirSelectorTipoHora => new Microsoft.Maui.Controls.Command(AbrirSelectorTipoHora);
        public ICommand CommandEliminarTipoHora => new Microsoft.Maui.Controls.Command(EliminarTipoHoraSeleccionada);
        public IAsyncCommand CommandEliminarRegistroHoraTecnico => new AsyncCommand(EliminarRegistroHoraTecnico);
        public ICommand CommandCerrarPopup => new Microsoft.Maui.Controls.Command(CerrarPopup);
        public ICommand CommandEliminarFecha => new Microsoft.Maui.Controls.Command(EliminarFecha);
        public ICommand CommandEliminarHoraInicio => new Microsoft.Maui.Controls.Command(EliminarHoraInicio);
        public ICommand CommandEliminarHoraFin => new Microsoft.Maui.Controls.Command(EliminarHoraFin);
        #endregion

        #region Constructores
        // CONSTRUCTOR 1: Se abre el Popup en modo modificación --> ModoVista = ModoVistaLista.Modificación
        public PopupRegistroHorasTecnicoModeloVista(
            InterfazRegistroHorasTecnico interfazRegistroHorasTecnico,
            OperacionFicha operacion,
            Func<Operario>? obtenerOperarioDeOtAction,
            Action marcarModificadaAction,
            FichaOTModeloVista fichaOTModeloVista,
            bool registroCumplimentadoAlFinalizarOCerrarOt,
            long numeroRegistro) {

            Id = interfazRegistroHorasTecnico.Id;
            IdApp = interfazRegistroHorasTecnico.IdApp;
            Id_Ot = fichaOTModeloVista.Id;
            IdGrupoTecnicos = fichaOTModeloVista.IdGrupoTecnicos;
            Tecnico = obtenerOperarioDeOtAction?.Invoke();
            ListaRegistroHorasTecnico = fichaOTModeloVista.RegistrosHorasTecnicos;
            ListaRegistroHorasTecnicoEliminados = fichaOTModeloVista.RegistrosHorasTecnicosEliminados;
            InterfazRegistroHorasTecnico = interfazRegistroHorasTecnico;
            EnLocal = fichaOTModeloVista.EnLocal;
            Operacion = operacion;
            ClasificarRegistrosHorasTecnico = fichaOTModeloVista.OrdenarRegistroHorasTecnicos;
            FechaInicioPrevista = fichaOTModeloVista.FechaInicioPrevista;
            FechaInicioReal = fichaOTModeloVista.FechaInicioReal;
            MarcarModificadaAction = marcarModificadaAction;
            CargarTotalMinutos = fichaOTModeloVista.CargarTotalMinutos;
            RegistroCumplimentadoAlFinalizarOCerrarOt = registroCumplimentadoAlFinalizarOCerrarOt;

            Titulo = Traductor.Traducir("popupRegistroHorasTecnico.tituloModificacion") + " (" + numeroRegistro.ToString() + ")";

            _ = LoadDataAsync();
        }

        // CONSTRUCTOR 2: Se abre el Popup en modo modificación --> ModoVista = ModoVistaLista.Modificación
        public PopupRegistroHorasTecnicoModeloVista(
            InterfazRegistroHorasTecnico interfazRegistroHorasTecnico,
            OperacionFicha operacion,
            Func<Operario>? obtenerOperarioDeOtAction,
            Action marcarModificadaAction,
            FichaOTModeloVista fichaOTModeloVista) {

            Id = interfazRegistroHorasTecnico.Id;
            IdApp = interfazRegistroHorasTecnico.IdApp;
            Id_Ot = fichaOTModeloVista.Id;
            IdGrupoTecnicos = fichaOTModeloVista.IdGrupoTecnicos;
            Tecnico = obtenerOperarioDeOtAction?.Invoke();
            ListaRegistroHorasTecnico = fichaOTModeloVista.RegistrosHorasTecnicos;
            ListaRegistroHorasTecnicoEliminados = fichaOTModeloVista.RegistrosHorasTecnicosEliminados;
            InterfazRegistroHorasTecnico = interfazRegistroHorasTecnico;
            EnLocal = fichaOTModeloVista.EnLocal;
            Operacion = operacion;
            ClasificarRegistrosHorasTecnico = fichaOTModeloVista.OrdenarRegistroHorasTecnicos;
            FechaInicioPrevista = fichaOTModeloVista.FechaInicioPrevista;
            FechaInicioReal = fichaOTModeloVista.FechaInicioReal;
            MarcarModificadaAction = marcarModificadaAction;
            CargarTotalMinutos = fichaOTModeloVista.CargarTotalMinutos;

            Titulo = Traductor.Traducir("popupRegistroHorasTecnico.tituloModificacion");

            _ = LoadDataAsync();
        }

        // CONSTRUCTOR 3: Se abre el Popup en modo alta --> ModoVista = ModoVistaLista.Alta
        public PopupRegistroHorasTecnicoModeloVista(
            OperacionFicha operacion,
            Func<Operario>? obtenerOperarioDeOtAction,
            Action marcarModificadaAction,
            FichaOTModeloVista fichaOTModeloVista) {

            Id = null;
            IdApp = null;
            Id_Ot = fichaOTModeloVista.Id;
            IdGrupoTecnicos = fichaOTModeloVista.IdGrupoTecnicos;
            Tecnico = obtenerOperarioDeOtAction?.Invoke();
            ListaRegistroHorasTecnico = fichaOTModeloVista.RegistrosHorasTecnicos;
            ListaRegistroHorasTecnicoEliminados = fichaOTModeloVista.RegistrosHorasTecnicosEliminados;
            FechaInicioPrevista = fichaOTModeloVista.FechaInicioPrevista;
            FechaInicioReal = fichaOTModeloVista.FechaInicioReal;
            EnLocal = fichaOTModeloVista.EnLocal;
            Operacion = operacion;
            ClasificarRegistrosHorasTecnico = fichaOTModeloVista.OrdenarRegistroHorasTecnicos;
            MarcarModificadaAction = marcarModificadaAction;
            Fecha = DateTime.Today;
            CargarTotalMinutos = fichaOTModeloVista.CargarTotalMinutos;

            Titulo = Traductor.Traducir("popupRegistroHorasTecnico.tituloAlta");
            // The hours go to the backing field, while the minutes go through the setter. With no
            // times set yet, NullificarHoras changes nothing.
            _TotalHoras = 0;
            TotalMinutos = 0;

            _ = LoadDataAsync();
        }

        /// <summary>
        /// In create mode with a technician group, the technician picker is shown and nothing is
        /// preselected. With no group, the order's technician is preselected and the picker keeps
        /// its default hidden state. Edit mode loads the stored record instead.
        /// </summary>
        public override async Task LoadDataAsync() {
            if (Operacion == OperacionFicha.Alta) {
                // Se comprueba si hay un grupo de técnicos vinculado, si es cierto se muestran en un selector los técnicos a los que se le puede asignar los registros
                if (IdGrupoTecnicos != null) {
                    MostrarPickerTecnicos = true;
                    return;
                }

                // Se comprueba si hay técnico, en caso de ser cierto establecemos por defecto dicho técnico en el campo del modelo de vista
                if (Tecnico != null) {
                    IdTecnicoSeleccionado = Tecnico.Id != null ? Tecnico.Id.ToString() : null;
                    NombreTecnicoSeleccionado = Tecnico.Nombre;
                    return;
                }
            }
            else {
                CargarRegistroHorasTecnico();
            }

            MostrarPickerTecnicos = false;
        }
        #endregion

        #region Métodos

        /// <summary>
        /// The checks run in a fixed order: overlap with another record, then the date against the
        /// order's start, then the time slot, then the mandatory fields. Only when all of them pass
        /// is the record saved and the popup closed. On any failure the popup stays open.
        /// </summary>
        private void Aplicar() {
            if (DisableClick()) {
                try {
                    // Se comprueba si ya existe una franja horaria ya grabada en el servidor.
                    if (FranjaHorariaExistente()) {
                        UtilidadesDialogos.Alerta(Traductor.Traducir("popupRegistroHorasTecnico.error.franjaHorariaExistente"));
                    }
                    // Se comprueba que la fecha del registro sea valido y si es cierto se insertar o actualiza el registro
                    else if (!EsFechaValida()) {
                        UtilidadesDialogos.Alerta(Traductor.Traducir("popupRegistroHorasTecnico.error.fechaNoValida"), null);
                    }
                    else if (EsFranjaHorariaValida()) {
                        if (ComprobarCamposObligatorios()) {
                            ModificarRegistroHorasTecnico();
                            BasePopup.PopPopup();
                        }
                    }
                    else {
                        UtilidadesDialogos.Alerta(Traductor.Traducir("popupRegistroHorasTecnico.error.franjaHorariaNoValida"), null);
                    }
                }
                catch (Exception ex) {
                    TratarExcepcion(ex, "Error al aplicar popupRegistroHorasTecnicoVista.", null, null);
                }
                finally {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Same sequence of checks as Aplicar, but on success a new record is added instead of the
        /// current one being updated.
        /// </summary>
        private async Task Alta() {
            if (DisableClick()) {
                try {
                    // Se comprueba si ya existe una franja horaria ya grabada en el servidor.
                    if (FranjaHorariaExistente()) {
                        UtilidadesDialogos.Alerta(Traductor.Traducir("popupRegistroHorasTecnico.error.franjaHorariaExistente"));
                    }
                    // Se comprueba que la fecha del registro sea valido y si es cierto se insertar o actualiza el registro
                    else if (!EsFechaValida()) {
                        UtilidadesDialogos.Alerta(Traductor.Traducir("popupRegistroHorasTecnico.error.fechaNoValida"), null);
                    }
                    else if (EsFranjaHorariaValida()) {
                        if (ComprobarCamposObligatorios()) {
                            AltaRegistroHorasTecnico();
                            BasePopup.PopPopup();
                        }
                    }
                    else {
                        UtilidadesDialogos.Alerta(Traductor.Traducir("popupRegistroHorasTecnico.error.franjaHorariaNoValida"), null);
                    }
                }
                catch (Exception ex) {
                    await TratarExcepcionAsync(ex, "Error en alta popupRegistroHorasTecnicoVista.", null, null);
                }
                finally {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Once the user confirms, a record that already has a server Id is marked for sync and for
        /// server deletion and is kept in the deleted list. A record without an Id only existed
        /// locally, so removing it from the list is enough.
        /// </summary>
        private async Task EliminarRegistroHoraTecnico() {
            if (await PreguntaEliminarRegistroHoraTecnico()) {
                BaseDatosOTRegistrosHorasTecnicos baseDatosOTRegistrosHorasTecnicos = new();

                if (Id != null) {
                    // Marcamos el registro como pendiente de eliminar
                    OTRegistroHorasTecnico interfazOTRegistroHorasTecnico = InterfazRegistroHorasTecnico.GetOTRegistroHorasTecnico();

                    interfazOTRegistroHorasTecnico.PendienteSinc = true;
                    interfazOTRegistroHorasTecnico.EliminarDeServidor = true;

                    // The flags are written back to the interface before it is added to the
                    // deleted list, so the list gets the flagged copy.
                    InterfazRegistroHorasTecnico.SetOTRegistroHorasTecnico(interfazOTRegistroHorasTecnico);

                    // Agregamos a lista de negocio la interfaz para eliminar de la tabla cuando haya conexion a internet
                    ListaRegistroHorasTecnicoEliminados.Add(InterfazRegistroHorasTecnico.GetOTRegistroHorasTecnico());

                    // Eliminamos de lista de negocio
                    ListaRegistroHorasTecnico.Remove(InterfazRegistroHorasTecnico);
                    MarcarModificadaAction();

                    // Actualizamos las listas
                    ClasificarRegistrosHorasTecnico();
                    CargarTotalMinutos();
                }
                else {
                    // Eliminamos de lista de negocio la interfaz
                    ListaRegistroHorasTecnico.Remove(InterfazRegistroHorasTecnico);
                    MarcarModificadaAction();

                    // Actualizamos la lista
                    ClasificarRegistrosHorasTecnico();
                    CargarTotalMinutos();
                }

                // Texto: "El registro ha sido eliminado correctamente."
                UtilidadesDialogos.Toast(Traductor.Traducir("popupRegistroHorasTecnico.horaTecnicoEliminada"));

                CerrarPopup();
            }
        }

        private void EliminarFecha() {
            Fecha = null;
        }

        /// <summary>
        /// Writes the backing field so the HoraInicio setter does not show its range or date
        /// warnings. The total is then reset, because only one time remains.
        /// </summary>
        private void EliminarHoraInicio() {
            _HoraInicio = null;
            OnPropertyChanged(nameof(HoraInicio));

            CalcularTotalHoras();
        }

        /// <summary>
        /// Writes the backing field so the HoraFin setter does not show its range warning.
        /// </summary>
        private void EliminarHoraFin() {
            _HoraFin = null;
            OnPropertyChanged(nameof(HoraFin));

            CalcularTotalHoras();
        }

        private void CerrarPopup() {
            if (DisableClick()) {
                try {
                    BasePopup.PopPopup();
                }
                catch(Exception ex) {
                    TratarExcepcion(ex, "Error al cerrar el Popup.", null, null);
                }
                finally {
                    EnableClick();
                }
            }
        }
        #endregion

        #region Métodos auxiliares
        /// <summary>
        /// Loads the record being edited. Totals and times are written to the backing fields so
        /// that the TotalHoras and TotalMinutos setters do not clear the loaded times. Example: 135
        /// stored minutes give 2 hours and 15 minutes.
        /// </summary>
        private void CargarRegistroHorasTecnico() {
            OTRegistroHorasTecnico _OTRegistroHorasTecnico = InterfazRegistroHorasTecnico.GetOTRegistroHorasTecnico();

            // Se calculan las horas y los minutos respectivamente
            _TotalHoras = Convert.ToInt32(Math.Truncate(Convert.ToDecimal(_OTRegistroHorasTecnico.TotalMinutos / 60)));
            // Reads TotalHoras, so _TotalHoras must be set before this line.
            _TotalMinutos = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(_OTRegistroHorasTecnico.TotalMinutos - (TotalHoras * 60))));

            OnPropertyChanged(nameof(TotalHoras));
            OnPropertyChanged(nameof(TotalMinutos));

            Id = _OTRegistroHorasTecnico.Id;
            IdApp = _OTRegistroHorasTecnico.IdApp;
            Id_Ot = _OTRegistroHorasTecnico.IdOt;
            Tecnico = _OTRegistroHorasTecnico.Tecnico;

            CargarTecnico(Tecnico);

            Fecha = _OTRegistroHorasTecnico.Fecha;
            TipoHora = _OTRegistroHorasTecnico.TipoHora;
            if (TipoHora != null) {
                IdTipoHoraSeleccionada = TipoHora.Id != null ? TipoHora.Id.ToString() : null;
                NombreTipoHoraSeleccionada = TipoHora.Nombre;
            }
            _HoraInicio = _OTRegistroHorasTecnico.HoraInicio;
            _HoraFin = _OTRegistroHorasTecnico.HoraFin;

            OnPropertyChanged(nameof(HoraInicio));
            OnPropertyChanged(nameof(HoraFin));

            InterfazRegistroHorasTecnico.SetOTRegistroHorasTecnico(_OTRegistroHorasTecnico);
        }

        /// <summary>
        /// Stores the total as minutes, for example 1 h 30 min becomes 90. A technician chosen in
        /// the picker replaces the order's default technician.
        /// </summary>
        private void AltaRegistroHorasTecnico() {
            // Se calcula el dato para añadir a la propiedad Minutos los minutos totales
            double _TotalMinutos = Convert.ToInt32(TotalHoras * 60 + TotalMinutos);

            OTRegistroHorasTecnico _RegistroHorasTecnico = new() {
                Id = null,
                IdOt = Id_Ot,
                Tecnico = Tecnico,
                Fecha = Fecha,
                HoraInicio = _HoraInicio,
                HoraFin = _HoraFin,
                TotalMinutos = _TotalMinutos,
                PendienteSinc = true
            };

            // Añadimos el técnico que vamos a asignar al registro de OT
            if (IdTecnicoSeleccionado != null) {
                _RegistroHorasTecnico.Tecnico = new Operario {
                    Id = long.Parse(IdTecnicoSeleccionado),
                    Nombre = NombreTecnicoSeleccionado,
                };
            }

            // Se añade el tipo de hora que se va aplicar al registro de OT
            if (IdTipoHoraSeleccionada != null) {
                _RegistroHorasTecnico.TipoHora = new TipoHora {
                    Id = long.Parse(IdTipoHoraSeleccionada),
                    Nombre = NombreTipoHoraSeleccionada,
                };
            }
            
            // Se crea la nueva interfaz y se añade a la lista principal del modelo de vista de OT
            InterfazRegistroHorasTecnico _InterfazRegistroHorasTecnico = new(_RegistroHorasTecnico);

            ListaRegistroHorasTecnico.Add(_InterfazRegistroHorasTecnico);
            MarcarModificadaAction();

            // Actualizamos las listas
            ClasificarRegistrosHorasTecnico();
            CargarTotalMinutos();

            // Texto: "El técnico se ha añadido con éxito."
            UtilidadesDialogos.Toast(Traductor.Traducir("popupRegistroHorasTecnico.horaTecnicoAnadida"));
        }

        /// <summary>
        /// Overwrites the stored record with the values on screen and marks it pending sync, so the
        /// change is sent later.
        /// </summary>
        private void ModificarRegistroHorasTecnico() {
            // Se calcula el dato para añadir a la propiedad Minutos los minutos totales
            double _TotalMinutos = Convert.ToInt32(TotalHoras * 60 + TotalMinutos);

            OTRegistroHorasTecnico _OTRegistroHorasTecnico = InterfazRegistroHorasTecnico.GetOTRegistroHorasTecnico();

            _OTRegistroHorasTecnico.Id = Id;
            _OTRegistroHorasTecnico.IdApp = IdApp;
            _OTRegistroHorasTecnico.IdOt = Id_Ot;
            // A record with no technician keeps the one it was loaded with (none).
            if (IdTecnicoSeleccionado != null) {
                _OTRegistroHorasTecnico.Tecnico = new Operario {
                    Id = long.Parse(IdTecnicoSeleccionado),
                    Nombre = NombreTecnicoSeleccionado
                };
            }
            _OTRegistroHorasTecnico.Fecha = Fecha;

            // Se añade el tipo de hora que se va aplicar al registro de OT
            if (IdTipoHoraSeleccionada != null) {
                _OTRegistroHorasTecnico.TipoHora = new TipoHora {
                    Id = long.Parse(IdTipoHoraSeleccionada),
                    Nombre = NombreTipoHoraSeleccionada,
                };
            }
            else {
                // Si la hora no tiene ningún tipo de hora asignado (correctiva, planificada, etc), se elimina el tipo de hora 
                _OTRegistroHorasTecnico.TipoHora = new TipoHora();
            }

            _OTRegistroHorasTecnico.HoraInicio = _HoraInicio;
            _OTRegistroHorasTecnico.HoraFin = _HoraFin;
            _OTRegistroHorasTecnico.TotalMinutos = _TotalMinutos;
            _OTRegistroHorasTecnico.PendienteSinc = true;

            InterfazRegistroHorasTecnico.SetOTRegistroHorasTecnico(_OTRegistroHorasTecnico);

            MarcarModificadaAction();
            
            // Actualizamos las listas
            ClasificarRegistrosHorasTecnico();
            CargarTotalMinutos();

            // Texto: "El técnico se ha modificado con éxito."
            UtilidadesDialogos.Toast(Traductor.Traducir("popupRegistroHorasTecnico.horaTecnicoModificada"));
        }

        // Devuelve un true si si la franja horaria es válida dependiendo de si hay horas, o no.
        private bool EsFranjaHorariaValida() {
            if (HoraInicio == null && HoraFin == null) {
                if ((TotalHoras * 60) + TotalMinutos > 0) {
                    return true;
                }
            }
            else {
                if (HoraInicio != null && HoraFin != null) {
                    return (((TimeSpan)HoraFin - (TimeSpan)HoraInicio).TotalSeconds >= 60);
                }
            }

            return false;
        }

        // Devuelve true si ya existe una franja horaria ya existente
        private bool FranjaHorariaExistente() {
            foreach (InterfazRegistroHorasTecnico interfazRegistroHorasTecnico in ListaRegistroHorasTecnico) {
                // Se ignora el registro de horas técnicos si es el mismo registro
                if (InterfazRegistroHorasTecnico != null && InterfazRegistroHorasTecnico.Id.Equals(interfazRegistroHorasTecnico.Id)) {
                    continue;
                }

                // Se comprueba que es el mismo técnico y seguido que la fecha es la misma
                if (IdTecnicoSeleccionado == interfazRegistroHorasTecnico.Tecnico?.Id.ToString() && Fecha.Equals(interfazRegistroHorasTecnico.Fecha)) {
                    // Se comprueba que la hora de inicio y fin no se pueda solapar ni rango de horas entre dos horarios diferentes en una misma fecha.
                    if ((this.HoraInicio != null && this.HoraFin != null && this.HoraInicio >= interfazRegistroHorasTecnico.HoraInicio && this.HoraInicio <= interfazRegistroHorasTecnico.HoraFin) ||
                        (this.HoraFin != null && this.HoraFin >= interfazRegistroHorasTecnico.HoraInicio && this.HoraFin <= interfazRegistroHorasTecnico.HoraFin) ||
                        (interfazRegistroHorasTecnico.HoraInicio >= this.HoraInicio && interfazRegistroHorasTecnico.HoraFin <= this.HoraFin)) {
                        return true;
                    }
                }
            }
            return false;
        }

        // Devuelve un true si la fecha asignada no es anterior a la fecha de inicio de la OT.
        private bool EsFechaValida() {
            bool _EsFechaValida = false;

            // Se valida que la fecha introducida no este vacia
            if (Fecha != null) {
                // Se valida que la fecha que se va a usar de comparación no tenga una fecha vacia 
                if (FechaInicioReal != null || FechaInicioPrevista != null) {
                    DateTime? FechaSeleccionada = Fecha;
                    DateTime? FechaDeAcceso = null;

                    // Se comprueba que dato es el que hay que guardar en la propiedad FechaDeAcceso
                    if (FechaInicioReal != null) {
                        FechaDeAcceso = FechaInicioReal;
                    }
                    else if (FechaInicioPrevista != null) {
                        FechaDeAcceso = FechaInicioPrevista;
                    }

                    // Se guarda en la propiedad FechaDeAcceso y FechaSeleccionada su propiedad DateTime correspondiente
                    if (HoraInicio != null && FechaSeleccionada != null) {
                        // Se concatena la fecha y la hora en el DateTime de la fecha seleccionada
                        FechaSeleccionada = ((DateTime)FechaSeleccionada).Add((TimeSpan)HoraInicio);
                    }
                    else if (FechaDeAcceso != null) {
                        FechaDeAcceso = ((DateTime)FechaDeAcceso).Date;
                    }

                    // Se comprueba que la FechaSeleccionada no puede ser menor que la FechaDeAcceso
                    if (FechaDeAcceso != null && FechaSeleccionada != null) {
                        if (FechaSeleccionada >= FechaDeAcceso) {
                            _EsFechaValida = true;
                        }
                        else {
                            _EsFechaValida = false;
                        }
                    }
                    // Se identifica los demás errores que pueda haber de fecha que no sea el anterior.
                    else if (FechaDeAcceso != null) {
                        _EsFechaValida = false;
                    }
                    // No hay error posible en la fecha del registro que no se haya tratado anteriormente, entonces estará true por defecto.
                    else {
                        _EsFechaValida = true;
                    }
                }
                else {
                    _EsFechaValida = true;
                }
            }
            else {
                _EsFechaValida = true;
            }

            return _EsFechaValida;
        }

        /// <summary>
        /// Works out the total from the start and end times. It writes the backing fields and
        /// raises the change events by hand. Going through the setters would call NullificarHoras
        /// and wipe the times that produced the total. Example: 90 minutes gives 1 hour and 30
        /// minutes. If only one of the times is set, the total is reset to 0 h 0 min.
        /// </summary>
        private void CalcularTotalHoras() {
            if (_HoraInicio != null && _HoraFin != null) {
                ServicioOTRegistroHorasTecnico _ServicioOTRegistroHorasTecnico = new();

                long totalMinutos = _ServicioOTRegistroHorasTecnico.CalcularDiferenciaHorasEnMinutos(_HoraInicio, _HoraFin);

                // Se comprueba que el totalMinutos calculado en la fórmula sea diferente con lo que hay en la caja de input, si es igual, no se calcula 
                if (totalMinutos != (TotalHoras * 60 + TotalMinutos)) {
                    // Cálculo para coger las horas y mostrarlas en la Entry TotalHoras
                    _TotalHoras = Convert.ToInt32(Math.Truncate(Convert.ToDecimal(totalMinutos / 60)));

                    // Cálculo para coger los minutos y mostrarlos en la Entry TotalMinutos
                    _TotalMinutos = Convert.ToInt32(Math.Ceiling(Convert.ToDecimal(totalMinutos - (TotalHoras * 60))));

                    OnPropertyChanged(nameof(TotalHoras));
                    OnPropertyChanged(nameof(TotalMinutos));
                }
            }
            else if (_HoraInicio != null || _HoraFin != null) {
                _TotalHoras = 0;
                _TotalMinutos = 0;

                OnPropertyChanged(nameof(TotalHoras));
                OnPropertyChanged(nameof(TotalMinutos));
            }
        }

        // Se reestablecen las propiedades HoraInicio y HoraFin para que no interactuen en los cálculos de las horas
        private void NullificarHoras() {
            if (_HoraInicio != null && _HoraFin != null) {
                ServicioOTRegistroHorasTecnico _ServicioOTRegistroHorasTecnico = new();

                long totalMinutos = _ServicioOTRegistroHorasTecnico.CalcularDiferenciaHorasEnMinutos(_HoraInicio, _HoraFin);

                // Se comprueba que el totalMinutos calculado en la fórmula sea diferente con lo que hay en la caja de input, si es igual, no se calcula 
                if (totalMinutos != (TotalHoras * 60 + TotalMinutos)) {
                    _HoraInicio = null;
                    _HoraFin = null;

                    OnPropertyChanged(nameof(HoraInicio));
                    OnPropertyChanged(nameof(HoraFin));
                }
            }
            else if (_HoraInicio != null) {
                _HoraInicio = null;

                OnPropertyChanged(nameof(HoraInicio));
            }
            else if (_HoraFin != null) {
                _HoraFin = null;

                OnPropertyChanged(nameof(HoraFin));
            }
        }

        // Muestra la pregunta que avisa al técnico que si elimina el técnico se perderá los datos almacenados del mismo, y devuelve true si pulsa sobre aceptar para eliminar el registro
        private async Task<bool> PreguntaEliminarRegistroHoraTecnico() {
            ConfirmConfig messageConfirm = new();

            messageConfirm.SetTitle(Traductor.Traducir("popupRegistroHorasTecnico.tituloEliminarRegistroHoraTecnico"));
            messageConfirm.SetMessage(Traductor.Traducir("popupRegistroHorasTecnico.preguntaEliminarRegistroHoraTecnico"));
            messageConfirm.SetOkText(Traductor.Traducir("general.aceptar"));
            messageConfirm.SetCancelText(Traductor.Traducir("general.cancelar"));

            return await UserDialogs.Instance.ConfirmAsync(messageConfirm);
        }

        /// <summary>
        /// The check against the modal page on top avoids opening the selector twice. When no
        /// technician is chosen yet, -1 is passed as the id.
        /// </summary>
        private void AbrirSelectorTecnico() {
            if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(SolapaRegistroHorasTecnicosVista))) {
                try {
                    DisableClick();

                    // Se comprueba si existe algún técnico antes de abrir el selector, si es cierto, se le manda el id del técnico a la lista selectora y se abre por su id.
                    long? idTecnico = IdTecnicoSeleccionado != null
                        ? long.Parse(IdTecnicoSeleccionado)
                        : -1;

                    // TecnicoSeleccionado is handed to the selector, which calls it back with the
                    // chosen technician.
                    BasePopup.PushPopup(new ListaSelectorTecnicoVista(TecnicoSeleccionado, idTecnico, IdGrupoTecnicos, Id_Ot));
                }
                catch (Exception ex) {
                    TratarExcepcion(ex, "Error al abrir ListaSelectorTecnicosVista.", null, null);
                }
                finally {
                    EnableClick();
                }
            }
        }

        public void TecnicoSeleccionado(Operario? tecnico) {
            IdTecnicoSeleccionado = tecnico?.Id?.ToString();
            NombreTecnicoSeleccionado = tecnico?.Nombre;
        }

        private void AbrirSelectorTipoHora() {
            if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(SolapaRegistroHorasTecnicosVista))) {
                try {
                    DisableClick();

                    BasePopup.PushPopup(new ListaSelectorTipoHoraVista(TipoHoraSeleccionada));
                }
                catch (Exception ex) {
                    TratarExcepcion(ex, "Error al abrir ListaSelectorTipoHoraVista.", null, null);
                }
                finally {
                    EnableClick();
                }
            }
        }

        public void TipoHoraSeleccionada(TipoHora? tipoHora) {
            IdTipoHoraSeleccionada = tipoHora?.Id?.ToString();
            NombreTipoHoraSeleccionada = tipoHora?.Nombre;
        }

        private void EliminarTipoHoraSeleccionada() {
            IdTipoHoraSeleccionada = null;
            NombreTipoHoraSeleccionada = null;
        }

        /// <summary>
        /// A technician is only required when the picker is shown, that is, when the order has a
        /// technician group.
        /// </summary>
        private bool ComprobarCamposObligatorios() {
            // Se comprueba el campo IdTecnicoSeleccionado en el caso de que el grupo de tecnicos del usuario tenga tecnicos con el flag de asignar horas activo
            if (MostrarPickerTecnicos == true && string.IsNullOrWhiteSpace(NombreTecnicoSeleccionado)) {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                return false;
            }
            if (TotalHoras == null) {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                return false;
            }
            if (Fecha == null) {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                return false;
            }
            return true;
        }

        private void CargarTecnico(Operario tecnico) {
            if (tecnico != null) {
                IdTecnicoSeleccionado = tecnico.Id != null ? tecnico.Id.ToString() : null;
                NombreTecnicoSeleccionado = tecnico.Nombre;
            }
        }
        #endregion
    }
}
