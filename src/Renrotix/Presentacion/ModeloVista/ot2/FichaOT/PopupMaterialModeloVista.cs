/*
 * Backs a popup for adding, editing, viewing or deleting one material line of a work order, bound
 * to a caller-owned material list. A constructor captures the shared list, the deleted-items list
 * and two callbacks, then starts LoadDataAsync. LoadDataAsync copies the wrapped material into
 * bindable fields, checks the server connection and decides which fields are editable. The
 * Aplicar, Alta and delete commands validate the form, write to the shared list, then call
 * MarcarModificada and ClasificarMateriales in that order before closing the popup. Picking from
 * the material selector fills the form through MaterialSeleccionado.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2.Elemento.ListaSelector;
using RenleZa.Recursos.Diccionario;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Controls.UserDialogs.Maui;
using RenleZa.Negocio.Servicio.ot2;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Task = System.Threading.Tasks.Task;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    /// <summary>
    /// The popup edits its own copies of the material's values, so the shared list changes only
    /// when a command writes them back.
    /// </summary>
    public class PopupMaterialModeloVista : BaseModeloVista
    {
        #region CONSTANTES
        /// <summary>
        /// The view binds to this comment length limit, which starts at 2000 characters; nothing in
        /// this class enforces it.
        /// </summary>
        public int MaximoCaracteresComentarios { get; set; } = 2000;
        #endregion

        #region VARIABLES ENTRADA

        /// <summary>
        /// Wrapper of the material being edited; it is null in the constructors without a material
        /// parameter, which are used for adding a new one.
        /// </summary>
        private readonly InterfazMaterial Material;
        /// <summary>
        /// The same collection the caller shows, so an Add or Remove here appears in the caller's
        /// bound view at once.
        /// </summary>
        private readonly ObservableCollection<InterfazMaterial> ListaMateriales;
        /// <summary>
        /// Collects materials that already have an Id and are deleted here, marked so that their
        /// removal can later be sent to the server.
        /// </summary>
        private readonly List<OTMaterial> ListaMaterialesEliminados;

        #endregion

        #region BINDABLES
        /// <summary>
        /// Chooses the title, whether fields can be edited, whether the duplicate check runs and
        /// whether the price can be unlocked.
        /// </summary>
        private OperacionFicha _Operacion;
        public OperacionFicha Operacion
        {
            get => _Operacion;
            set => SetValue(ref _Operacion, value);
        }

        /// <summary>
        /// Filled by LoadDataAsync; it changes both the field-enabling rules and the required-field
        /// rules in ComprobarDatosFicha.
        /// </summary>
        private bool _HayConexion;
        public bool HayConexion
        {
            get => _HayConexion;
            set => SetValue(ref _HayConexion, value);
        }

        /// <summary>
        /// Filled by LoadDataAsync from the operation, the connection state and which of name or
        /// description already has a value.
        /// </summary>
        private bool _HabilitarCampoNombre;
        public bool HabilitarCampoNombre
        {
            get => _HabilitarCampoNombre;
            set => SetValue(ref _HabilitarCampoNombre, value);
        }

        private bool _HabilitarCampoDescripcionMaterial;
        public bool HabilitarCampoDescripcionMaterial
        {
            get => _HabilitarCampoDescripcionMaterial;
            set => SetValue(ref _HabilitarCampoDescripcionMaterial, value);
        }

        private bool _EnLocal;
        public bool EnLocal
        {
            get => _EnLocal;
            set => SetValue(ref _EnLocal, value);
        }
        private string _Titulo;
        public string Titulo
        {
            get => _Titulo;
            set => SetValue(ref _Titulo, value);
        }

        private long? _IdOt;
        public long? IdOt
        {
            get => _IdOt;
            set => SetValue(ref _IdOt, value);
        }

        private long? _Id;
        public long? Id
        {
            get => _Id;
            set => SetValue(ref _Id, value);
        }

        private long? _IdMaterial;
        public long? IdMaterial
        {
            get => _IdMaterial;
            set => SetValue(ref _IdMaterial, value);
        }

        private string _NombreMaterial;
        public string NombreMaterial
        {
            get => _NombreMaterial;
            set => SetValue(ref _NombreMaterial, value);
        }

        private string _ReferenciaMaterial;
        public string  ReferenciaMaterial
        {
            get => _ReferenciaMaterial;
            set => SetValue(ref _ReferenciaMaterial, value);
        }
        private bool _BloquearCampoReferenciaMaterial;
        public bool BloquearCampoReferenciaMaterial
        {
            get => _BloquearCampoReferenciaMaterial;
            set => SetValue(ref _BloquearCampoReferenciaMaterial, value);
        }
        private string _TipoMaterial;
        public string  TipoMaterial
        {
            get => _TipoMaterial;
            set => SetValue(ref _TipoMaterial, value);
        }

        private bool _BloquearCampoTipoMaterial;
        public bool BloquearCampoTipoMaterial
        {
            get => _BloquearCampoTipoMaterial;
            set => SetValue(ref _BloquearCampoTipoMaterial, value);
        }
        private string _DescripcionMaterial;
        public string DescripcionMaterial
        {
            get => _DescripcionMaterial;
            set => SetValue(ref _DescripcionMaterial, value);
        }

        private string _ReferenciaLote;
        public string ReferenciaLote
        {
            get => _ReferenciaLote;
            set => SetValue(ref _ReferenciaLote, value);
        }

        private double? _CantidadPrevista;
        public double? CantidadPrevista
        {
            get => _CantidadPrevista;
            set => SetValue(ref _CantidadPrevista, value);
        }

        /// <summary>
        /// Stored rounded to two decimals when Alta or ModificarMaterial write it back; if it is
        /// null, ComprobarDatosFicha rejects the form.
        /// </summary>
        private double? _CantidadReal;
        public double? CantidadReal
        {
            get => _CantidadReal;
            set => SetValue(ref _CantidadReal, value);
        }

        private double? _StockDisponible;
        public double? StockDisponible
        {
            get => _StockDisponible;
            set => SetValue(ref _StockDisponible, value);
        }

        private string _Comentarios;
        public string Comentarios
        {
            get => _Comentarios;
            set => SetValue(ref _Comentarios, value);
        }

        private long? _IdAlmacen;
        public long? IdAlmacen
        {
            get => _IdAlmacen;
            set => SetValue(ref _IdAlmacen, value);
        }

        private string _NombreAlmacen;
        public string NombreAlmacen
        {
            get => _NombreAlmacen;
            set => SetValue(ref _NombreAlmacen, value);
        }

        /// <summary>
        /// Set from the selector in MaterialSeleccionado and rounded to two decimals on save; the
        /// view may edit it only when HabilitarCampoPrecio is true.
        /// </summary>
        private double? _PrecioUnitario;
        public double? PrecioUnitario
        {
            get => _PrecioUnitario;
            set => SetValue(ref _PrecioUnitario, value);
        }

        /// <summary>
        /// Passed to the material selector on newer servers; it stays null in the constructors that
        /// take no currency argument.
        /// </summary>
        private string _CodigoDivisa;
        public string CodigoDivisa
        {
            get => _CodigoDivisa;
            set => SetValue(ref _CodigoDivisa, value);
        }

        /// <summary>
        /// Loaded from the material, but every save path and every delete path set the stored
        /// record's flag to true.
        /// </summary>
        private bool _PendienteSinc;
        public bool PendienteSinc
        {
            get => _PendienteSinc;
            set => SetValue(ref _PendienteSinc, value);
        }

        /// <summary>
        /// Caller callback run after each change to the shared list, before ClasificarMateriales.
        /// </summary>
        private Action MarcarModificada;
        /// <summary>
        /// Caller callback run after MarcarModificada on every add, modify or delete.
        /// </summary>
        public Action ClasificarMateriales;

        /// <summary>
        /// Set once in the constructors by DesbloqueoCampoPrecio and not recomputed when the
        /// selected material changes.
        /// </summary>
        private bool _HabilitarCampoPrecio;
        public bool HabilitarCampoPrecio
        {
            get => _HabilitarCampoPrecio;
            set => SetValue(ref _HabilitarCampoPrecio, value);
        }

        #region COMMANDS

        /// <summary>
        /// Each command wraps one private handler: cancel closes the popup, apply validates and
        /// modifies, alta validates and appends, the selector opens the search popup, and the clear
        /// command empties the chosen catalogue material.
        /// </summary>
        public ICommand CommandCancelar => new Command(Cancelar);
        public ICommand CommandAplicar => new Command(Aplicar);
        public ICommand CommandAlta => new Command(Alta);
        public ICommand CommandAbrirSelectorMaterial => new Command(() => { AbrirPopupBuscarMaterial(); });
        public ICommand CommandEliminarNombreMaterial => new Command(() => { EliminarNombreMaterial(); });
        /// <summary>
        /// Asynchronous because deletion waits for a confirmation dialog before it changes
        /// anything.
        /// </summary>
        public IAsyncCommand CommandEliminarMaterial => new AsyncCommand(EliminarMaterial);

        #endregion
        #endregion

     

        #region CONSTRUCTORES
        /// <summary>
        /// Edit constructor with a currency argument. Material must be assigned before IdAlmacen is
        /// read from it and before DesbloqueoCampoPrecio runs, since both use it.
        /// </summary>
        public PopupMaterialModeloVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, InterfazMaterial material, OperacionFicha operacion,
            Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento, string codigoDivisa)
        {
            Material = material;
            IdOt = idOt;
            EnLocal = enLocal;
            IdAlmacen = Material.IdAlmacen;
            Operacion = operacion;
            ListaMateriales = listaMateriales;
            ListaMaterialesEliminados = listaMaterialesEliminados;
            ClasificarMateriales = clasificarMateriales;
            MarcarModificada = marcarModificada;
            // The material's own currency wins; the argument is used only when the material has
            // none.
            CodigoDivisa = material.CodigoDivisa != null ? material.CodigoDivisa : codigoDivisa;
            // Operacion is already set at this point, which DesbloqueoCampoPrecio needs so that a
            // read-only view never unlocks the price.
            HabilitarCampoPrecio = DesbloqueoCampoPrecio(idTipoMovimiento, idSubtipoMovimiento);
            // LoadDataAsync is not awaited, so the constructor returns first; the field-enabling
            // flags settle only after the connection check completes.
            LoadDataAsync();
        }

        /// <summary>
        /// Add constructor with a currency argument; Material stays null, so CargarMaterial clears
        /// every field and DesbloqueoCampoPrecio treats the material as having no warehouse.
        /// </summary>
        public PopupMaterialModeloVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, OperacionFicha operacion,
            Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento, string codigoDivisa)
        {
            Operacion = operacion;
            IdOt = idOt;
            EnLocal = enLocal;
            ListaMateriales = listaMateriales;
            ListaMaterialesEliminados = listaMaterialesEliminados;
            ClasificarMateriales = clasificarMateriales;
            MarcarModificada = marcarModificada;
            CodigoDivisa = codigoDivisa;
            HabilitarCampoPrecio = DesbloqueoCampoPrecio(idTipoMovimiento, idSubtipoMovimiento);
            LoadDataAsync();
        }

        /// <summary>
        /// Edit constructor without a currency argument; CodigoDivisa stays null even if the
        /// material has one.
        /// </summary>
        public PopupMaterialModeloVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, InterfazMaterial material, OperacionFicha operacion,
            Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento)
        {
            Material = material;
            IdOt = idOt;
            EnLocal = enLocal;
            IdAlmacen = Material.IdAlmacen;
            Operacion = operacion;
            ListaMateriales = listaMateriales;
            ListaMaterialesEliminados = listaMaterialesEliminados;
            ClasificarMateriales = clasificarMateriales;
            MarcarModificada = marcarModificada;
            HabilitarCampoPrecio = DesbloqueoCampoPrecio(idTipoMovimiento, idSubtipoMovimiento);
            LoadDataAsync();
        }

        /// <summary>
        /// Add constructor without a currency argument; both Material and CodigoDivisa stay null.
        /// </summary>
        public PopupMaterialModeloVista(ObservableCollection<InterfazMaterial> listaMateriales, List<OTMaterial> listaMaterialesEliminados, bool enLocal, OperacionFicha operacion,
            Action clasificarMateriales, Action marcarModificada, long? idOt, long? idTipoMovimiento, long? idSubtipoMovimiento)
        {
            Operacion = operacion;
            IdOt = idOt;
            EnLocal = enLocal;
            ListaMateriales = listaMateriales;
            ListaMaterialesEliminados = listaMaterialesEliminados;
            ClasificarMateriales = clasificarMateriales;
            MarcarModificada = marcarModificada;
            HabilitarCampoPrecio = DesbloqueoCampoPrecio(idTipoMovimiento, idSubtipoMovimiento);
            LoadDataAsync();
        }
        #endregion

        #region EVENTOS CICLOVIDA

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        #endregion

        #region METODOS
        /// <summary>
        /// Loads the form, then sets the name and description enable flags. The rules depend on the
        /// operation, the connection state and which of the two fields already holds text.
        /// </summary>
        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();
            CargarMaterial();
            // CargarMaterial has already run, so the checks below see the material's stored name
            // and description.
            HayConexion = await UtilidadesServicioWeb.HayConexionServidor();

            // Read-only view: both fields are locked, whatever their content or the connection
            // state.
            if (Operacion == OperacionFicha.Consulta)
            {
                HabilitarCampoNombre = false;
                HabilitarCampoDescripcionMaterial = false;
            }
            else
            {
                // Online, name and description are exclusive. For example, name "X" with
                // description "Y" enables only the name field, because the name branch is tested
                // first.
                if (HayConexion)
                {
                    if (string.IsNullOrWhiteSpace(NombreMaterial) && string.IsNullOrWhiteSpace(DescripcionMaterial))
                    {
                        HabilitarCampoNombre = true;
                        HabilitarCampoDescripcionMaterial = true;
                    }
                    else if (!string.IsNullOrWhiteSpace(NombreMaterial))
                    {
                        // The name is set, so only the name field stays editable, even when a
                        // description also exists.
                        HabilitarCampoNombre = true;
                        HabilitarCampoDescripcionMaterial = false;
                    }
                    else if (!string.IsNullOrWhiteSpace(DescripcionMaterial))
                    {
                        HabilitarCampoDescripcionMaterial = true;
                        HabilitarCampoNombre = false;
                    }
                }
                else
                {
                    // Offline with both fields empty, both fields are open, so the user can enter
                    // either one.
                    if (string.IsNullOrWhiteSpace(NombreMaterial) && string.IsNullOrWhiteSpace(DescripcionMaterial))
                    {
                        HabilitarCampoNombre = true;
                        HabilitarCampoDescripcionMaterial = true;
                    }
                    else
                    {
                        // Offline, each field stays editable when it already has text, so a record
                        // holding both values keeps both fields open.
                        HabilitarCampoNombre = !string.IsNullOrWhiteSpace(NombreMaterial);
                        HabilitarCampoDescripcionMaterial = !string.IsNullOrWhiteSpace(DescripcionMaterial);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Callback given to the material selector. It overwrites only the catalogue fields and
        /// leaves the description, quantities and comments as they were.
        /// </summary>
        public void MaterialSeleccionado(InterfazMaterial material)
        {
            IdMaterial = material.IdMaterial;
            NombreMaterial = material.NombreMaterial;
            ReferenciaMaterial = material.ReferenciaMaterial;
            TipoMaterial = material.TipoMaterial;
            PrecioUnitario = material.PrecioUnitario;
        }

        /// <summary>
        /// Closes the popup without writing anything back. DisableClick guards the body, and the
        /// finally block re-enables clicks even if closing throws.
        /// </summary>
        private void Cancelar()
        {
            if (DisableClick())
            {
                try
                {
                    BasePopup.PopPopup();
                }
                catch (Exception e)
                {
                    Log.e("Error al cerrar PopupMaterialModeloVista.", e);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Validates the form, then ModificarMaterial writes the values back into Material and
        /// closes the popup. If validation fails, the popup stays open.
        /// </summary>
        private void Aplicar()
        {
            if (DisableClick())
            {
                try
                {
                    if (ComprobarDatosFicha())
                    {
                        ModificarMaterial();
                        BasePopup.PopPopup();
                    }
                }
                catch (Exception e)
                {
                    Log.e("Error al buscar PopupMaterialModeloVista.", e);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Returns false and notifies the user when required data is missing, or, during Alta, when
        /// the chosen catalogue material is already in the list. A null long? gives an empty string
        /// from ToString, so the blank tests on IdMaterial and CantidadReal are true exactly when
        /// the value is null.
        /// </summary>
        private bool ComprobarDatosFicha()
        {
            if (HayConexion)
            {
                // && binds tighter than ||, so the form fails when both material and description
                // are missing, or when there is no real quantity. For example, a description with
                // quantity 2 passes without a material.
                if (string.IsNullOrWhiteSpace(IdMaterial.ToString()) && string.IsNullOrWhiteSpace(DescripcionMaterial) || string.IsNullOrWhiteSpace(CantidadReal.ToString()))
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios(this);
                    return false;
                }
            }
            else
            {
                // The form fails if there is no quantity, or if the description is blank and there
                // is also no material. For example, material 15 with quantity 1 and no description
                // passes.
                if (string.IsNullOrWhiteSpace(DescripcionMaterial) || string.IsNullOrWhiteSpace(CantidadReal.ToString()))
                {
                    if (string.IsNullOrWhiteSpace(IdMaterial.ToString()) || string.IsNullOrWhiteSpace(CantidadReal.ToString()))
                    {
                        UtilidadesPresentacion.NotificarCamposObligatorios(this);
                        return false;
                    }
                }
            }

            // Si estoy haciendo un alta de material y este ya existe no me dejará agregarlo.
            if (Operacion == OperacionFicha.Alta)
            {
                // The list keeps only entries that have an IdMaterial, so entries with only a
                // description are ignored.
                var materiales = ListaMateriales.Where(material => !string.IsNullOrEmpty(material.IdMaterial.ToString())).Select(material => material.IdMaterial).ToList();

                // The lambda parameter hides the property, so this.IdMaterial refers to the form
                // value. A null form value never equals a present id, so a new entry with only a
                // description is never reported as a duplicate.
                var bEsMaterialExistente = materiales.Exists(IdMaterial => IdMaterial.Equals(this.IdMaterial));

                if (bEsMaterialExistente)
                {
                    UtilidadesDialogos.Alerta(Traductor.Traducir("popupMaterial.materialIntroducido"));
                    return false;
                }

            }
        
            return true;
        }

        /// <summary>
        /// Validates the form, then adds a new record to the shared list. Exceptions are logged and
        /// shown as a toast, and the popup stays open.
        /// </summary>
        private void Alta()
        {
            try
            {
                if (ComprobarDatosFicha())
                {
                    // The quantity and price are rounded to two decimals, for example 3.14159
                    // becomes 3.14. The record is flagged as pending synchronisation.
                    OTMaterial material = new OTMaterial()
                    {
                        Id = Id,
                        IdOt = IdOt,
                        IdMaterial = IdMaterial,
                        NombreMaterial = NombreMaterial,
                        DescripcionMaterial = DescripcionMaterial,
                        ReferenciaLote = ReferenciaLote,
                        CantidadPrevista = CantidadPrevista,
                        CantidadReal = CantidadReal != null ? Math.Round((double)CantidadReal, 2) : null,
                        Comentarios = Comentarios,
                        StockDisponible = StockDisponible,
                        IdAlmacen = IdAlmacen,
                        NombreAlmacen = NombreAlmacen,
                        PrecioUnitario = PrecioUnitario != null ? Math.Round((double)PrecioUnitario, 2) : null,
                        PendienteSinc = true
                    };

                    // The caller's collection receives a new wrapper, so its view refreshes before
                    // the callbacks run.
                    ListaMateriales.Add(new InterfazMaterial(material));

                    MarcarModificada();
                    ClasificarMateriales();

                    // The toast text is formatted with the material id; a null id becomes an empty
                    // string.
                    UtilidadesDialogos.Toast(Traductor.Traducir("popupMaterial.materialAnadido", IdMaterial.ToString()));
                    BasePopup.PopPopup();
                }
            }
            catch (Exception e)
            {
                Log.e("Error al guardar material en PopupMaterialModeloVista.", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
        }

        /// <summary>
        /// Copies every value from Material into the bound fields, or clears them all when adding,
        /// then sets the title from the operation.
        /// </summary>
        private void CargarMaterial()
        {
            if (Material != null)
            {
                Id = Material.Id;
                IdMaterial = Material.IdMaterial;
                NombreMaterial = Material.NombreMaterial;
                ReferenciaMaterial = Material.ReferenciaMaterial;
                TipoMaterial = Material.TipoMaterial;
                DescripcionMaterial = Material.DescripcionMaterial;
                ReferenciaLote = Material.ReferenciaLote;
                CantidadPrevista = Material.CantidadPrevista;
                CantidadReal = Material.CantidadReal;
                Comentarios = Material.Comentarios;
                StockDisponible = Material.StockDisponible;
                IdAlmacen = Material.IdAlmacen;
                NombreAlmacen = Material.NombreAlmacen;
                PrecioUnitario = Material.PrecioUnitario;
                PendienteSinc = Material.PendienteSinc;
            }
            else
            {
                // Add mode starts from an empty form with the pending flag off, so a popup that is
                // reused does not keep values from a previous material.
                Id = null;
                IdMaterial = null;
                NombreMaterial = null;
                ReferenciaMaterial = null;
                TipoMaterial = null;
                DescripcionMaterial = null;
                ReferenciaLote = null;
                CantidadPrevista = null;
                CantidadReal = null;
                Comentarios = null;
                StockDisponible = null;
                IdAlmacen = null;
                NombreAlmacen = null;
                PrecioUnitario = null;
                PendienteSinc = false;
            }

            // The operations not listed leave Titulo unchanged.
            switch (Operacion)
            {
                case OperacionFicha.Alta:
                    Titulo = Traductor.Traducir("popupMaterial.tituloAlta");
                    break;
                case OperacionFicha.Modificacion:
                    Titulo = Traductor.Traducir("popupMaterial.tituloModificacion");
                    break;
                case OperacionFicha.Consulta:
                    Titulo = Traductor.Traducir("popupMaterial.tituloConsulta");
                    break;
            };
        }

        /// <summary>
        /// Writes the editable values back into the wrapped material's record and closes the popup.
        /// CantidadPrevista, StockDisponible and the warehouse fields keep their stored values.
        /// </summary>
        private void ModificarMaterial()
        {
            // Gets the record, changes it, then hands it back through SetOTMaterial, so the
            // wrapper holds the updated values.
            var material = Material.GetOTMaterial();
            material.Id = Id;
            material.IdOt = IdOt;
            material.IdMaterial = IdMaterial;
            material.NombreMaterial = NombreMaterial;
            material.DescripcionMaterial = DescripcionMaterial;
            material.ReferenciaLote = ReferenciaLote;
            // Rounded the same way as in Alta, so added and modified lines store two-decimal
            // values.
            material.CantidadReal = CantidadReal != null ? Math.Round((double)CantidadReal, 2) : null;
            material.Comentarios = Comentarios;
            material.PrecioUnitario = PrecioUnitario != null ? Math.Round((double)PrecioUnitario, 2) : null;
            // Any edit marks the line as pending synchronisation, even when it was already
            // synchronised.
            material.PendienteSinc = true;
            // The callbacks run only after the wrapper holds the new values, so the caller's
            // re-sort sees them.
            Material.SetOTMaterial(material);
            MarcarModificada();
            ClasificarMateriales();
            UtilidadesDialogos.Toast(Traductor.Traducir("popupMaterial.materialModificado"));
            BasePopup.PopPopup();
        }

        /// <summary>
        /// Método que elimina el material del detalle de en Ficha OT.
        /// </summary>
        private void EliminarNombreMaterial()
        {
            // Clears only the catalogue link and its derived fields. The description, lot,
            // quantities and comments stay, so the line can still be saved with a description
            // alone.
            IdMaterial = null;
            NombreMaterial = null;
            PrecioUnitario = null;
            ReferenciaMaterial = null;
            TipoMaterial = null;
        }

        /// <summary>
        /// Asks for confirmation, then removes the material from the shared list. If the material
        /// has an Id, it is also queued in ListaMaterialesEliminados with flags for deletion on the
        /// server.
        /// </summary>
        private async Task EliminarMaterial()
        {
            if(await PreguntaEliminarMaterial())
            {
                BaseDatosOTMaterial materialBBDD = new BaseDatosOTMaterial();
                // A material with no Id exists only in this list, so it is simply dropped and
                // nothing is queued.
                if (Id != null)
                {
                    var material = Material.GetOTMaterial();
                    material.PendienteSinc = true;
                    material.EliminarDeServidor = true;
                    Material.SetOTMaterial(material);
                    ListaMaterialesEliminados.Add(Material.GetOTMaterial());
                }
                // Removal uses the wrapper instance given to the constructor, which must be the
                // same object that the collection holds.
                ListaMateriales.Remove(Material);
                MarcarModificada();
                ClasificarMateriales();
                UtilidadesDialogos.Toast(Traductor.Traducir("popupMaterial.materialEliminado"));
                CerrarPopup();
            }
         
            
        }
        /// <summary>
        /// Returns true only when the user presses the accept button of the confirmation dialog.
        /// </summary>
        private async Task<bool> PreguntaEliminarMaterial()
        {
            var config = new ConfirmConfig();
            config.SetTitle(Traductor.Traducir("popupMaterial.tituloEliminarMaterial"));
            config.SetMessage(Traductor.Traducir("popupMaterial.preguntaEliminarMaterial"));
            config.SetOkText(Traductor.Traducir("general.aceptar"));
            config.SetCancelText(Traductor.Traducir("general.cancelar"));
            return await UserDialogs.Instance.ConfirmAsync(config);
        }
        /// <summary>
        /// Método que abre el popups para buscar un material
        /// </summary>
        private void AbrirPopupBuscarMaterial()
        {
            // Opens the material search popup unless one is already on top. It passes the ids
            // already in the list and the work order id, and the selector reports a choice back
            // through MaterialSeleccionado.
            ServicioMaterial materialServicio = new ServicioMaterial();
            // The page check stops a second selector from opening on a quick double tap.
            if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(PopupMaterialModeloVista)))
            {
                try
                {
                    DisableClick();
                    // Only entries that have an IdMaterial are passed to the selector.
                    var materiales = ListaMateriales.Where(material => !string.IsNullOrEmpty(material.IdMaterial.ToString())).Select(material => material.IdMaterial).ToList();
                    // The currency is passed to the selector only when the server version is at
                    // least the one in VERSION_RENROTIX_12_6.
                    if (UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6))
                    {
                        // Newer servers also receive the currency, so the selector can work with
                        // prices in that currency.
                        BasePopup.PushPopup(new ListaSelectorMaterialesVista(this.MaterialSeleccionado, materiales, this.IdOt, CodigoDivisa));
                    }
                    else
                    {
                        BasePopup.PushPopup(new ListaSelectorMaterialesVista(this.MaterialSeleccionado, materiales, this.IdOt));
                    }
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al abrir ListaSelectorMaterialesVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }
        /// <summary>
        /// Entry point used by the work order sheet; it has the same result as
        /// MaterialSeleccionadoAsync.
        /// </summary>
        public async Task<bool> MaterialSeleccionadoFichaOTAsync(InterfazMaterial material)
        {
            return await MaterialSeleccionadoAsync(material);
            
        }
        /// <summary>
        /// Adds a chosen material straight to the shared list instead of filling the form. It
        /// returns false and shows an alert when a list entry has the same IdMaterial, and true
        /// after adding and running both callbacks.
        /// </summary>
        public async Task<bool> MaterialSeleccionadoAsync(InterfazMaterial material)
        {
            var materiales = ListaMateriales.ToList();
            // The whole list is compared here, including entries without an IdMaterial.
            var bEsMaterialExistente = materiales.Exists(mat => mat.IdMaterial.Equals(material.IdMaterial));
            if (bEsMaterialExistente)
            {
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("mensajes.material.introducido"));
                return false;
            }
            if (ListaMateriales != null)
            {
                ListaMateriales.Add(material);
            }
            // Runs in the same order as the other paths: mark the parent as modified, then
            // re-sort.
            MarcarModificada();
            ClasificarMateriales();
            return true;

        }
        /// <summary>
        /// Closes the popup under the same click guard and error handling as Cancelar; it is used
        /// after a deletion.
        /// </summary>
        private void CerrarPopup()
        {
            if (DisableClick())
            {
                try
                {
                    BasePopup.PopPopup();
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
        /// Metodo que comprueba si se cumplen las condiciones para desbloquear el campo Precio del material. 
        /// </summary>
        /// <param name="idTipoMovimiento">Id del tipo de movimiento</param>
        /// <param name="idSubTipoMovimiento">Id del subtipo de movimiento</param>
        /// <returns></returns>
        private bool DesbloqueoCampoPrecio(long? idTipoMovimiento, long? idSubTipoMovimiento)
        {
            // Unlocks the price only outside read-only mode, when the material has no warehouse
            // and the movement type allows it. For example, an entry movement with a purchase
            // subtype returns true, while an entry with any other subtype returns false.
            if (Operacion != OperacionFicha.Consulta)
            {
                // Null-conditional access, so a missing Material also counts as having no
                // warehouse.
                if (Material?.IdAlmacen == null)
                {
                    // A count or an exit movement unlocks the price whatever the subtype is.
                    if (AlmacenMovimientoTipo.MOVIMIENTO_TIPO_RECUENTO.Equals(idTipoMovimiento))
                    {
                        return true;
                    }
                    else if (AlmacenMovimientoTipo.MOVIMIENTO_TIPO_SALIDA.Equals(idTipoMovimiento))
                    {
                        return true;
                    }
                    else if (AlmacenMovimientoTipo.MOVIMIENTO_TIPO_ENTRADA.Equals(idTipoMovimiento))
                    {
                        // An entry movement unlocks the price only for the two purchase subtypes.
                        if (AlmacenMovimientoSubTipo.MOVIMIENTO_SUBTIPO_ENTRADA_COMPRA.Equals(idSubTipoMovimiento))
                        {
                            return true;
                        }
                        else if (AlmacenMovimientoSubTipo.MOVIMIENTO_SUBTIPO_ENTRADA_COMPRA_OT.Equals(idSubTipoMovimiento))
                        {
                            return true;
                        }
                    }
                }
            }

            // Every other case keeps the price locked, including a null movement type.
            return false;
        }
        #endregion
    }
}
