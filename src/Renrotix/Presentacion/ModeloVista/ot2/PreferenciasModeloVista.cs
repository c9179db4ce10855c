/*
 * Shows and edits the stored preferences and mirrors the zone and date choices into the two saved
 * filter dictionaries, Ajustes.FiltrosMisOTs and Ajustes.FiltrosListaOTs. LoadDataAsync fills the
 * bound properties through their setters, and the preference-backed setters write to Preferencias
 * before notifying, so loading also writes back what it reads. Choosing a predefined date runs
 * FechaPredefinidaSeleccionada, which fills DiaInicio and DiaFin relative to today and then
 * rebuilds the date keys of both filters from the preferences those setters just wrote. The
 * selector popups receive the InmuebleSeleccionado and TipoDocumentoSeleccionado methods as
 * callbacks. ForceUpdateSizeEventExpanderFiltros is raised after loading and after zone or date
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using RenleZa.Nucleo;
using static RenleZa.Nucleo.Ajustes;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Negocio.Servicio;
using RenleZa.Recursos;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.Elemento.ListaSelector;
using RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;
using Microsoft.Maui.Controls;
using Diccionario = RenleZa.Recursos.Diccionario;



namespace RenleZa.Presentacion.ModeloVista.ot2
{

    public class PreferenciasModeloVista : BaseModeloVista
    {
        #region Clases internas
        /// <summary>
        /// Its constants 1, 2 and 3 are the ids FechaPredefinidaSeleccionada switches on;
        /// ListaFechasVisualizacion is filled from
        /// FechaPredefinida.ListaOpcionesFechasPredefinidas, not from this class's list.
        /// </summary>
        public class FechaVisualizacion
        {
            public const int defecto = 0;
            public const int anyo_actual = 1;
            public const int mes_actual = 2;
            public const int rango_dias = 3;

            public int Id { get; set; }
            public string Nombre { get; set; }

            /// <summary>
            /// A static initializer, so the names are translated once, when the class is first
            /// used, and keep that language for the rest of the run.
            /// </summary>
            public static List<FechaVisualizacion> ListaOpcionesFechasVisualizacion = new List<FechaVisualizacion>
            {
                new FechaVisualizacion { Id = 0, Nombre = " " },
                new FechaVisualizacion { Id = 1, Nombre = Diccionario.Traductor.Traducir("preferencias.opcionesFechasVisualizacion.anyoActual") },
                new FechaVisualizacion { Id = 2, Nombre = Diccionario.Traductor.Traducir("preferencias.opcionesFechasVisualizacion.mesActual") },
                new FechaVisualizacion { Id = 3, Nombre = Diccionario.Traductor.Traducir("preferencias.opcionesFechasVisualizacion.rangoDias") }
            };
        }

        #endregion Clases internas

        #region atributos
        private FechaPredefinida _CampoFechaVisualizacion;
        /// <summary>
        /// Starts true, so the manual date pickers show until a predefined choice with id 1 to 4
        /// hides them.
        /// </summary>
        private bool _MostrarPickerFecha = true;
        private DateTime? _DiaInicio;
        private DateTime? _DiaFin;
        private string _NombreInmueble;
        private bool? _MostrarObservacionesOTNoProgramada;
        private bool? _ActivarTipodocumentoPorDefecto;
        private string _NombreTipoDocumento;
        private bool? _MostrarProveedor;
        private bool? _MostrarPeriodicidad;

        /// <summary>
        /// Starts false and only CargarPreferencias turns it true, when the stored version passes
        /// its check.
        /// </summary>
        private bool? _MostrarPreferenciasVersionRenrotix = false;


        #endregion atributos

        #region """propiedades"""

        public FechaPredefinida CampoFechaVisualizacion
        {
            get
            {
                return _CampoFechaVisualizacion;
            }

            set
            {
                // Order matters: the preference is written first because
                // FechaPredefinidaSeleccionada reads Preferencias.FechaVisualizacion to decide
                // which filter keys to add. A null value stores null without calling that method,
                // which stops the recursion when the method itself sets this property to null.
                Preferencias.FechaVisualizacion = value;
                SetValue<FechaPredefinida>(ref _CampoFechaVisualizacion, value);

                if (value != null)
                {
                    FechaPredefinidaSeleccionada(value.Id);
                }
            }
        }

        /// <summary>
        /// The ObservableCollection constructor copies the shared list, so adding to or removing
        /// from this collection does not change FechaPredefinida.ListaOpcionesFechasPredefinidas.
        /// </summary>
        public ObservableCollection<FechaPredefinida> ListaFechasVisualizacion { get; set; } = new ObservableCollection<FechaPredefinida>(FechaPredefinida.ListaOpcionesFechasPredefinidas);

        public bool MostrarPickerFecha
        {
            get
            {
                return _MostrarPickerFecha;
            }

            set
            {
                SetValue<bool>(ref _MostrarPickerFecha, value);
            }
        }

        public DateTime? DiaInicio
        {
            get
            {
                return _DiaInicio;
            }

            set
            {
                // The preference is written on every set, before SetValue. This lets
                // FechaPredefinidaSeleccionada read the new start date back from Preferencias
                // right after assigning it.
                Preferencias.FechaVisualizacionDesde = value;
                SetValue<DateTime?>(ref _DiaInicio, value);
            }
        }

        public DateTime? DiaFin
        {
            get
            {
                return _DiaFin;
            }

            set
            {
                // Written before SetValue for the same reason as DiaInicio: the filter rebuild
                // reads the end date from Preferencias.
                Preferencias.FechaVisualizacionHasta = value;
                SetValue<DateTime?>(ref _DiaFin, value);
            }
        }

        public string NombreInmueble
        {
            get
            {
                return _NombreInmueble;
            }

            set
            {
                SetValue<string>(ref _NombreInmueble, value);
            }
        }

        public bool? MostrarObservacionesOTNoProgramada
        {
            get
            {
                return _MostrarObservacionesOTNoProgramada;
            }

            set
            {
                // Like the other flag setters, this writes the preference on every set, so when
                // CargarPreferencias turns a missing flag into false, false is stored as well as
                // shown.
                Preferencias.MostrarObservacionesOTNoProgramada = value;
                SetValue<bool?>(ref _MostrarObservacionesOTNoProgramada, value);
            }
        }

        public bool? ActivarTipodocumentoPorDefecto
        {
            get
            {
                return _ActivarTipodocumentoPorDefecto;
            }

            set
            {
                Preferencias.ActivarTipoDocumentoPorDefecto = value;

                // Only an explicit false triggers the reset; a null value is unequal to false and
                // is just stored. On false with a configured default id, the shown name becomes
                // the default type's name, or null if the lookup returns nothing, and the stored
                // TipoDocumento is cleared. CargarPreferencias sets this after
                // NombreTipoDocumento, so a false or missing flag there replaces the name just
                // loaded and clears the stored type.
                if (value == false)
                {
                    ServicioTipoDocumento sTipoDocumento = new ServicioTipoDocumento();

                    if (Ajustes.IdTipoDocumentoPorDefecto != null)
                    {
                        TipoDocumento TipoDocumentoPorDefecto = sTipoDocumento.ObtenerTipoDocumento((long)Ajustes.IdTipoDocumentoPorDefecto);
                        NombreTipoDocumento = TipoDocumentoPorDefecto?.NombreRecursivo;
                        Preferencias.TipoDocumento = null;
                    }
                }

                SetValue<bool?>(ref _ActivarTipodocumentoPorDefecto, value);
            }
        }

        public string NombreTipoDocumento
        {
            get
            {
                return _NombreTipoDocumento;
            }

            set
            {
                SetValue<string>(ref _NombreTipoDocumento, value);
            }
        }

        public bool? CambiosEstadoOnline
        {
            get
            {
                // Has no backing field: the rule check runs again on every read.
                return UtilidadesSeguridad.UsuarioTieneRegla(Constantes.REGLA_APP_OT_2_CONTROL_HORA_SERVIDOR);
            }

        }

        public bool? MostrarProveedor
        {
            get
            {
                return _MostrarProveedor;
            }

            set
            {
                Preferencias.MostrarProveedor = value;
                SetValue<bool?>(ref _MostrarProveedor, value);
            }
        }

        public bool? MostrarPeriodicidad
        {
            get
            {
                return _MostrarPeriodicidad;
            }

            set
            {
                Preferencias.MostrarPeriodicidad = value;
                SetValue<bool?>(ref _MostrarPeriodicidad, value);
            }
        }

        public bool? MostrarPreferenciasVersionRenrotix
        {
            get
            {
                return _MostrarPreferenciasVersionRenrotix;
            }

            set
            {
                SetValue<bool?>(ref _MostrarPreferenciasVersionRenrotix, value);
            }
        }
        #endregion """propiedades"""

        #region eventHandler

        /// <summary>
        /// Raised at the end of CargarPreferencias, InmuebleSeleccionado, EliminarInmueble and
        /// FechaPredefinidaSeleccionada; the null-conditional call skips it when no handler is
        /// attached.
        /// </summary>
        public event EventHandler ForceUpdateSizeEventExpanderFiltros;

        #endregion eventHandler

        #region comandos
        /// <summary>
        /// Each read builds a new Command around the private handler; the same holds for every
        /// command property below.
        /// </summary>
        public ICommand CommandAbrirSelectorInmueble
        {
            get
            {
                return new Command(AbrirSelectorInmueble);
            }
        }
        public ICommand CommandAbrirSelectorTipoDocumento
        {
            get
            {
                return new Command(AbrirSelectorTipoDocumento);
            }
        }
        public ICommand CommandEliminarFechaVisualizacion
        {
            get
            {
                return new Command(EliminarFechaVisualizacion);
            }
        }
        public ICommand CommandEliminarInmueble
        {
            get
            {
                return new Command(EliminarInmueble);
            }
        }

        public ICommand CommandEliminarDiaInicio
        {
            get
            {
                return new Command(EliminarDiaInicio);
            }
        }

        public ICommand CommandEliminarDiaFin
        {
            get
            {
                return new Command(EliminarDiaFin);
            }
        }
        #endregion comandos

        #region constructor
        /// <summary>
        /// Does nothing, so no preference is shown until LoadDataAsync runs.
        /// </summary>
        public PreferenciasModeloVista()
        {

        }
        public override async Task LoadDataAsync()
        {
            // The base load is awaited to completion before the preferences are read.
            await base.LoadDataAsync();
            CargarPreferencias();
        }

        private void CargarPreferencias()
        {

            // The default type is looked up first because both branches below use its name, the
            // first only when no stored type exists.
            TipoDocumento tipoDocumentoPorDefecto = null;
            ServicioTipoDocumento sTipoDocumento = new ServicioTipoDocumento();

            if (Ajustes.IdTipoDocumentoPorDefecto != null)
            {
                tipoDocumentoPorDefecto = sTipoDocumento.ObtenerTipoDocumento((long)Ajustes.IdTipoDocumentoPorDefecto);
            }

            // Only Renrotix 12.6 or later uses the stored building, observation, document type and
            // column preferences. Older versions get fixed defaults, and those defaults are
            // written back.
            if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, RenleZa.Nucleo.Constantes.VERSION_RENROTIX_12_6))
            {

                MostrarPreferenciasVersionRenrotix = true;

                NombreInmueble = Ajustes.Preferencias.InmuebleFiltroPorDefecto?.NombreIdentificador ?? null;
                MostrarObservacionesOTNoProgramada = Ajustes.Preferencias.MostrarObservacionesOTNoProgramada ?? false;
                // The stored type's name is preferred, with the default type's name as fallback.
                // The next assignment can still replace it, as described at
                // ActivarTipodocumentoPorDefecto.
                NombreTipoDocumento = Ajustes.Preferencias.TipoDocumento?.NombreRecursivo ?? tipoDocumentoPorDefecto?.NombreRecursivo;
                ActivarTipodocumentoPorDefecto = Ajustes.Preferencias.ActivarTipoDocumentoPorDefecto ?? false;
                MostrarProveedor = Ajustes.Preferencias.MostrarProveedor ?? false;
                MostrarPeriodicidad = Ajustes.Preferencias.MostrarPeriodicidad ?? false;
            }
            else
            {
                NombreInmueble = null;
                MostrarObservacionesOTNoProgramada = false;
                NombreTipoDocumento = tipoDocumentoPorDefecto?.NombreRecursivo;
                ActivarTipodocumentoPorDefecto = false;
                MostrarProveedor = false;
                MostrarPeriodicidad = false;
            }


            // Ids are compared as strings: a stored id 2 gives "2" and selects the option whose id
            // is 2. With no stored choice the right side is null, Equals fails for every option,
            // Find returns null and the setter only stores null. A match goes through the setter
            // into FechaPredefinidaSeleccionada, which recomputes DiaInicio and DiaFin relative to
            // today.
            CampoFechaVisualizacion = FechaPredefinida.ListaOpcionesFechasPredefinidas.Find(fecha => fecha.Id.ToString().Equals(Ajustes.Preferencias.FechaVisualizacion?.Id.ToString()));

            // After a match with id 1 to 4 these read back the range FechaPredefinidaSeleccionada
            // just wrote; after a match with any other id they read the nulls it wrote. Without a
            // match the saved custom range is restored.
            DiaInicio = RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionDesde ?? null;
            DiaFin = RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionHasta ?? null;

            ForceUpdateSizeEventExpanderFiltros?.Invoke(this, EventArgs.Empty);
        }

        #endregion constructor

        #region Comandos
        private void AbrirSelectorInmueble()
        {
            // The guard stops a second selector from opening while clicks are disabled or one is
            // already on top. InmuebleSeleccionado goes to the popup as a callback, and the
            // finally re-enables clicks once PushPopup returns or throws.
            if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(ListaSelectorEspacioVista)))
            {
                try
                {
                    DisableClick();
                    BasePopup.PushPopup(new ListaSelectorEspacioVista(InmuebleSeleccionado));
                }

                catch (Exception exception)
                {
                    TratarExcepcion(exception, "Error al abrir ListaSelectorInmuebleVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }
        private void AbrirSelectorTipoDocumento()
        {
            // Same guard and click handling as AbrirSelectorInmueble, with
            // TipoDocumentoSeleccionado as the callback.
            if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(ListaSelectorDocumentosVista)))
            {
                try
                {
                    DisableClick();
                    BasePopup.PushPopup(new ListaSelectorDocumentosVista(TipoDocumentoSeleccionado));
                }

                catch (Exception exception)
                {
                    TratarExcepcion(exception, "Error al abrir ListaSelectorInmuebleVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// With a non-null espacio, id_espacio_zona and nombre_referencia_espacio_zona are replaced
        /// in both filters. With null, the preference and the shown name are cleared, but any zone
        /// keys already in the filters remain.
        /// </summary>
        public void InmuebleSeleccionado(Espacio espacio)
        {
            Preferencias.InmuebleFiltroPorDefecto = espacio;

            // Both dictionaries are created on first need with estado_ot set to the in-progress
            // group value, and the list filter also gets asignable set to true.
            if (Ajustes.FiltrosMisOTs == null)
            {
                Ajustes.FiltrosMisOTs = new Dictionary<string, object> { { "estado_ot", PopupFiltrosModeloVista.valor_estado_agrupado_en_curso } };
            }

            if (Ajustes.FiltrosListaOTs == null)
            {
                Ajustes.FiltrosListaOTs = new Dictionary<string, object> { { "estado_ot", PopupFiltrosModeloVista.valor_estado_agrupado_en_curso }, { "asignable", true } };
            }

            if (Ajustes.Preferencias.InmuebleFiltroPorDefecto != null)
            {
                Dictionary<string, object> filtrosMisOTs = Ajustes.FiltrosMisOTs;
                Dictionary<string, object> filtrosListaOTs = Ajustes.FiltrosListaOTs;

                // Each key is removed before Add because Dictionary.Add throws ArgumentException
                // on an existing key, so remove then add acts as a replace.
                if (filtrosMisOTs.TryGetValue("id_espacio_zona", out object idEspacioZona))
                {
                    filtrosMisOTs.Remove("id_espacio_zona");
                }
                filtrosMisOTs.Add("id_espacio_zona", Ajustes.Preferencias.InmuebleFiltroPorDefecto.Id);

                if (filtrosMisOTs.TryGetValue("nombre_referencia_espacio_zona", out object nombreReferenciaEspacioZona))
                {
                    filtrosMisOTs.Remove("nombre_referencia_espacio_zona");
                }
                filtrosMisOTs.Add("nombre_referencia_espacio_zona", Ajustes.Preferencias.InmuebleFiltroPorDefecto.NombreIdentificador);

                if (filtrosListaOTs.TryGetValue("id_espacio_zona", out object idEspacioZona2))
                {
                    filtrosListaOTs.Remove("id_espacio_zona");
                }
                filtrosListaOTs.Add("id_espacio_zona", Ajustes.Preferencias.InmuebleFiltroPorDefecto.Id);

                if (filtrosListaOTs.TryGetValue("nombre_referencia_espacio_zona", out object nombreReferenciaEspacioZona2))
                {
                    filtrosListaOTs.Remove("nombre_referencia_espacio_zona");
                }
                filtrosListaOTs.Add("nombre_referencia_espacio_zona", Ajustes.Preferencias.InmuebleFiltroPorDefecto.NombreIdentificador);

                Ajustes.FiltrosMisOTs = filtrosMisOTs;
                Ajustes.FiltrosListaOTs = filtrosListaOTs;
            }


            NombreInmueble = espacio?.NombreIdentificador;

            ForceUpdateSizeEventExpanderFiltros?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stores the chosen type, null included, and shows its name;
        /// ActivarTipodocumentoPorDefecto is left as it is.
        /// </summary>
        public void TipoDocumentoSeleccionado(TipoDocumento tipoDocumento)
        {
            Preferencias.TipoDocumento = tipoDocumento;
            NombreTipoDocumento = tipoDocumento?.NombreRecursivo;
        }

        public void EliminarFechaVisualizacion()
        {
            // Null takes the reset branch of FechaPredefinidaSeleccionada: dates cleared, pickers
            // shown, the choice set to null and the three date keys dropped from both filters.
            FechaPredefinidaSeleccionada(null);
        }

        public void EliminarDiaInicio()
        {
            // Clears DiaInicio and its stored preference only. Any fecha_prevista_desde key stays
            // in the filters, because those keys change only when FechaPredefinidaSeleccionada
            // runs.
            DiaInicio = null;
        }

        public void EliminarDiaFin()
        {
            // As with EliminarDiaInicio, any fecha_prevista_hasta key stays in the filters.
            DiaFin = null;
        }

        public void EliminarInmueble()
        {
            Preferencias.InmuebleFiltroPorDefecto = null;

            // Both dictionaries must already be non-null, since Remove is called on them directly
            // and they are not created here. Remove on a missing key just returns false.
            Dictionary<string, object> filtrosMisOTs = Ajustes.FiltrosMisOTs;
            Dictionary<string, object> filtrosListaOTs = Ajustes.FiltrosListaOTs;

            filtrosMisOTs.Remove("id_espacio_zona");
            filtrosMisOTs.Remove("nombre_referencia_espacio_zona");
            filtrosListaOTs.Remove("id_espacio_zona");
            filtrosListaOTs.Remove("nombre_referencia_espacio_zona");
            
            Ajustes.FiltrosMisOTs = filtrosMisOTs;
            Ajustes.FiltrosListaOTs = filtrosListaOTs;

            NombreInmueble = null;

            ForceUpdateSizeEventExpanderFiltros?.Invoke(this, EventArgs.Empty);
        }

        #endregion Comandos

        #region Métodos
        /// <summary>
        /// Ids 1 to 4 set a fixed range and hide the pickers, while null or any other id resets to
        /// a free range. In every case the date keys of both filters are then rebuilt from the
        /// preferences the setters above have just written.
        /// </summary>
        private void FechaPredefinidaSeleccionada(int? idFechaPredefinida)
        {
            if (Ajustes.FiltrosMisOTs == null)
            {
                // Same lazy creation as in InmuebleSeleccionado, except that the list filter here
                // starts with estado_ot only.
                Ajustes.FiltrosMisOTs = new Dictionary<string, object> { { "estado_ot", PopupFiltrosModeloVista.valor_estado_agrupado_en_curso } };
            }

            if (Ajustes.FiltrosListaOTs == null)
            {
                Ajustes.FiltrosListaOTs = new Dictionary<string, object> { { "estado_ot", PopupFiltrosModeloVista.valor_estado_agrupado_en_curso } };
            }

            Dictionary<string, object> filtrosMisOTs = Ajustes.FiltrosMisOTs;
            Dictionary<string, object> filtrosListaOTs = Ajustes.FiltrosListaOTs;

            // A null id fails both comparisons on a nullable int and goes to the reset branch, as
            // do 0 and any id above 4.
            if (idFechaPredefinida >= FechaVisualizacion.anyo_actual && idFechaPredefinida <= 4)
            {
                switch (idFechaPredefinida)
                {
                    // Id 1 sets no start date and puts the end at the end of yesterday, so the
                    // range is open at the start.
                    case FechaVisualizacion.anyo_actual:
                        MostrarPickerFecha = false;
                        DiaInicio = null;
                        DiaFin = UtilidadesFecha.FinDelDia(DateTime.Today.AddDays(-1));
                        break;
                    // Id 2 covers today, from its start to its end.
                    case FechaVisualizacion.mes_actual:
                        MostrarPickerFecha = false;
                        DiaInicio = UtilidadesFecha.InicioDelDia(DateTime.Today);
                        DiaFin = UtilidadesFecha.FinDelDia(DateTime.Today);
                        break;
                    // Id 3 covers the week containing today, with the bounds UtilidadesFecha
                    // gives.
                    case FechaVisualizacion.rango_dias:
                        MostrarPickerFecha = false;
                        DiaInicio = UtilidadesFecha.InicioDeSemana(DateTime.Today);
                        DiaFin = UtilidadesFecha.FinDeSemana(DateTime.Today);
                        break;
                    // Id 4 has no named constant here and covers the month containing today.
                    case 4:
                        MostrarPickerFecha = false;
                        DiaInicio = UtilidadesFecha.InicioDeMes(DateTime.Today);
                        DiaFin = UtilidadesFecha.FinDeMes(DateTime.Today);
                        break;
                }
            }
            else
            {
                DiaInicio = null;
                DiaFin = null;
                MostrarPickerFecha = true;
                // Setting null stores a null choice without calling back into this method, so a
                // choice with an id outside 1 to 4 ends up cleared.
                CampoFechaVisualizacion = null;

                // All three date keys go, so no date filter remains after the reset. The later
                // block then adds nothing, because both stored dates were just set to null.
                if (filtrosMisOTs.TryGetValue("fecha_predefinida", out object fechaPredefinida))
                {
                    filtrosMisOTs.Remove("fecha_predefinida");
                }
                if (filtrosListaOTs.TryGetValue("fecha_predefinida", out object fechaPredefinida2))
                {
                    filtrosListaOTs.Remove("fecha_predefinida");
                }

                if (filtrosMisOTs.TryGetValue("fecha_prevista_desde", out object fechaPrevistaDesde))
                {
                    filtrosMisOTs.Remove("fecha_prevista_desde");
                }
                if (filtrosListaOTs.TryGetValue("fecha_prevista_desde", out object fechaPrevistaHasta2))
                {
                    filtrosListaOTs.Remove("fecha_prevista_desde");
                }

                if (filtrosMisOTs.TryGetValue("fecha_prevista_hasta", out object fechaPrevistaHasta))
                {
                    filtrosMisOTs.Remove("fecha_prevista_hasta");
                }
                if (filtrosListaOTs.TryGetValue("fecha_prevista_hasta", out object fechaPrevistaDesde2))
                {
                    filtrosListaOTs.Remove("fecha_prevista_hasta");
                }
            }

            // Reached from both branches. For example, id 1 sets fecha_predefinida to 1 and
            // fecha_prevista_hasta to the end of yesterday in both filters, and removes
            // fecha_prevista_desde.
            if (Preferencias.FechaVisualizacion != null)
            {
                if (filtrosMisOTs.TryGetValue("fecha_predefinida", out object fechaPredefinida))
                {
                    filtrosMisOTs.Remove("fecha_predefinida");
                }
                filtrosMisOTs.Add("fecha_predefinida", Ajustes.Preferencias.FechaVisualizacion.Id);
                if (filtrosListaOTs.TryGetValue("fecha_predefinida", out object fechaPredefinida2))
                {
                    filtrosListaOTs.Remove("fecha_predefinida");
                }
                filtrosListaOTs.Add("fecha_predefinida", Ajustes.Preferencias.FechaVisualizacion.Id);

                // A null start date removes its key. A null end date adds no key, and any key
                // already present stays in the filter.
                if (Preferencias.FechaVisualizacionDesde == null)
                {
                    filtrosMisOTs.Remove("fecha_prevista_desde");
                    filtrosListaOTs.Remove("fecha_prevista_desde");
                }
                if (Preferencias.FechaVisualizacionDesde != null)
                {
                    if (filtrosMisOTs.TryGetValue("fecha_prevista_desde", out object fechaPrevistaDesde))
                    {
                        filtrosMisOTs.Remove("fecha_prevista_desde");
                    }
                    filtrosMisOTs.Add("fecha_prevista_desde", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionDesde);
                    if (filtrosListaOTs.TryGetValue("fecha_prevista_desde", out object fechaPrevistaHasta))
                    {
                        filtrosListaOTs.Remove("fecha_prevista_desde");
                    }
                    filtrosListaOTs.Add("fecha_prevista_desde", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionDesde);
                }
                if (Preferencias.FechaVisualizacionHasta != null)
                {
                    if (filtrosMisOTs.TryGetValue("fecha_prevista_hasta", out object fechaPrevistaHasta))
                    {
                        filtrosMisOTs.Remove("fecha_prevista_hasta");
                    }
                    filtrosMisOTs.Add("fecha_prevista_hasta", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionHasta);
                    if (filtrosListaOTs.TryGetValue("fecha_prevista_hasta", out object fechaPrevistaDesde2))
                    {
                        filtrosListaOTs.Remove("fecha_prevista_hasta");
                    }
                    filtrosListaOTs.Add("fecha_prevista_hasta", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionHasta);
                }
            }
            else
            {
                if (Preferencias.FechaVisualizacionDesde != null)
                {
                    if (filtrosMisOTs.TryGetValue("fecha_prevista_desde", out object fechaPrevistaDesde))
                    {
                        filtrosMisOTs.Remove("fecha_prevista_desde");
                    }
                    filtrosMisOTs.Add("fecha_prevista_desde", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionDesde);
                    if (filtrosListaOTs.TryGetValue("fecha_prevista_desde", out object fechaPrevistaHasta))
                    {
                        filtrosListaOTs.Remove("fecha_prevista_desde");
                    }
                    filtrosListaOTs.Add("fecha_prevista_desde", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionDesde);
                }
                if (Preferencias.FechaVisualizacionHasta != null)
                {
                    if (filtrosMisOTs.TryGetValue("fecha_prevista_hasta", out object fechaPrevistaHasta))
                    {
                        filtrosMisOTs.Remove("fecha_prevista_hasta");
                    }
                    filtrosMisOTs.Add("fecha_prevista_hasta", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionHasta);
                    if (filtrosListaOTs.TryGetValue("fecha_prevista_hasta", out object fechaPrevistaDesde2))
                    {
                        filtrosListaOTs.Remove("fecha_prevista_hasta");
                    }
                    filtrosListaOTs.Add("fecha_prevista_hasta", RenleZa.Nucleo.Ajustes.Preferencias.FechaVisualizacionHasta);
                }
            }


            Ajustes.FiltrosMisOTs = filtrosMisOTs;
            Ajustes.FiltrosListaOTs = filtrosListaOTs;

            ForceUpdateSizeEventExpanderFiltros?.Invoke(this, EventArgs.Empty);
        }
        #endregion Métodos
    }
}
