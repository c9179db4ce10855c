/*
 * Drives a popup that shows one object's data sheet, lets the user add, apply, or delete it in a
 * list owned by the caller, and jumps to work-order lists filtered by that object. Each
 * constructor stores its arguments and starts LoadDataAsync without awaiting it. The load runs
 * CargarObjeto: it sets the title from Operacion, may replace Objeto with a server copy, copies
 * its fields into bindable properties, sorts documents into three groups, orders free attributes,
 * and then decides which tabs are visible. Add, apply and delete change the shared ListaObjetos
 * and then call the caller's MarcarModificada and OrdenarObjetos callbacks before closing. The
 * filter commands walk the navigation stack until they reach the matching list view model and seed
 * its filters with this object.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Views;
using Controls.UserDialogs.Maui;
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb;
using MoreLinq;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using RenleZa.Nucleo.Modelo.AtributosLibres;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Negocio.Servicio;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.Vista.ot2;
using System.Net;
using RenleZa;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT.PopupFichaObjeto
{
    public class PopupFichaObjetoModeloVista : BaseModeloVista
    {
        /// <summary>
        /// Member order gives General = 0, Documentos = 1 and AtributosLibres = 2. These match the
        /// integer indices that SolapaSeleccionada holds and that the tab visibility setters
        /// compare against.
        /// </summary>
        public enum Solapa
        {
            General,
            Documentos,
            AtributosLibres
        }
        /// <summary>
        /// Holds the selected tab index. The setter goes through OnPropertyChangeSolapaPantalla, so
        /// the stored value and its change notification are handled in one place.
        /// </summary>
        public int SolapaSeleccionada
        {
            get { return _SolapaSeleccionada; }
            set
            {
                OnPropertyChangeSolapaPantalla(value);
            }
        }
        
        /// <summary>
        /// The object shown in the sheet. It is null when the constructor without an object is
        /// used. CargarObjeto may replace it with the instance returned by the server.
        /// </summary>
        private Objeto? Objeto;
        /// <summary>
        /// Owned by the caller. AnadirObjeto adds to it, EliminarObjeto removes from it, and
        /// ComprobarDatosFicha scans it for duplicate Ids.
        /// </summary>
        private readonly ObservableCollection<Objeto> ListaObjetos;
        /// <summary>
        /// Receives removed objects that had an Id, each flagged with PendienteSinc and
        /// EliminarDeServidor.
        /// </summary>
        private readonly List<Objeto> ListaObjetosEliminados;
        private int _SolapaSeleccionada;
        
        /// <summary>
        /// Stores the new index through SetValue, which also raises the change notification for the
        /// bound tab control.
        /// </summary>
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
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Picks the title in CargarObjeto. In Modificacion it also lets ComprobarDatosFicha ignore
        /// list entries that carry the edited object's own Id.
        /// </summary>
        private OperacionFicha _Operacion;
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
        /// The only field ComprobarDatosFicha requires, and the key it uses to detect duplicates in
        /// ListaObjetos.
        /// </summary>
        private long? _Id;
        public long? Id
        {
            get { return _Id; }
            set
            {
                SetValue(ref _Id, value);
            }
        }
        private string _Referencia;
        public string Referencia
        {
            get { return _Referencia; }
            set { SetValue(ref _Referencia, value); }
        }
        private string _Nombre;
        public string Nombre
        {
            get { return _Nombre; }
            set { SetValue(ref _Nombre, value); }
        }
        /// <summary>
        /// Holds display text, one of the ListaEstadosValidacion entries, rather than the object's
        /// nullable bool.
        /// </summary>
        private string _Validado;
        public string Validado
        {
            get { return _Validado; }
            set { SetValue(ref _Validado, value); }
        }
        private long? _IdFamilia;
        public long? IdFamilia
        {
            get { return _IdFamilia; }
            set
            {
                SetValue(ref _IdFamilia, value);
            }
        }
        private string _NombreFamilia;
        public string NombreFamilia
        {
            get { return _NombreFamilia; }
            set { SetValue(ref _NombreFamilia, value); }
        }
        
        /// <summary>
        /// Built in CargarObjeto in a fixed order: index 0 is not validated, 1 is validated and 2
        /// is incorrect. The switch on Objeto.Validado relies on this order.
        /// </summary>
        private List<string> _ListaEstadosValidacion;
        public List<string> ListaEstadosValidacion
        {
            get { return _ListaEstadosValidacion; }
            set { SetValue(ref _ListaEstadosValidacion, value); }
        }
        
        private string _NombreIdentificadorEspacio;
        public string NombreIdentificadorEspacio
        {
            get { return _NombreIdentificadorEspacio; }
            set { SetValue(ref _NombreIdentificadorEspacio, value); }
        }
        private string _NombreIdentificadorZona;
        public string NombreIdentificadorZona
        {
            get { return _NombreIdentificadorZona; }
            set { SetValue(ref _NombreIdentificadorZona, value); }
        }
        private string _NombreCatalogo;
        public string NombreCatalogo
        {
            get { return _NombreCatalogo; }
            set { SetValue(ref _NombreCatalogo, value); }
        }
        
        private DateTime? _FechaAlta;
        public DateTime? FechaAlta
        {
            get { return _FechaAlta; }
            set { SetValue(ref _FechaAlta, value); }
        }
        
        private DateTime? _FechaRecepcion;
        public DateTime? FechaRecepcion
        {
            get { return _FechaRecepcion; }
            set { SetValue(ref _FechaRecepcion, value); }
        }
        
        private DateTime? _FechaInstalacion;
        public DateTime? FechaInstalacion
        {
            get { return _FechaInstalacion; }
            set { SetValue(ref _FechaInstalacion, value); }
        }
        
        private long? _IdEstado;
        public long? IdEstado
        {
            get { return _IdEstado; }
            set
            {
                SetValue(ref _IdEstado, value);
            }
        }
        private string _NombreEstado;
        public string NombreEstado
        {
            get { return _NombreEstado; }
            set { SetValue(ref _NombreEstado, value); }
        }
        private string _CaracteristicasTecnicas;
        public string CaracteristicasTecnicas
        {
            get { return _CaracteristicasTecnicas; }
            set { SetValue(ref _CaracteristicasTecnicas, value); }
        }
        private string _Ubicacion;
        public string Ubicacion
        {
            get { return _Ubicacion; }
            set { SetValue(ref _Ubicacion, value); }
        }
        private string _Marca;
        public string Marca
        {
            get { return _Marca; }
            set { SetValue(ref _Marca, value); }
        }
        private string _Modelo;
        public string Modelo
        {
            get { return _Modelo; }
            set { SetValue(ref _Modelo, value); }
        }
        private string _NumeroSerie;
        public string NumeroSerie
        {
            get { return _NumeroSerie; }
            set { SetValue(ref _NumeroSerie, value); }
        }
        private string _Observaciones;
        public string Observaciones
        {
            get { return _Observaciones; }
            set { SetValue(ref _Observaciones, value); }
        }

        /// <summary>
        /// Units and the cost, amortisation, net value and currency fields below are filled only
        /// from Objeto in CargarObjeto.
        /// </summary>
        private long? _Unidades;
        public long? Unidades
        {
            get { return _Unidades; }
            set { SetValue(ref _Unidades, value); }
        }

        private double? _CosteUnitario;
        public double? CosteUnitario
        {
            get { return _CosteUnitario; }
            set { SetValue(ref _CosteUnitario, value); }
        }

        private double? _AmortizacionAcumulada;
        public double? AmortizacionAcumulada
        {
            get { return _AmortizacionAcumulada; }
            set { SetValue(ref _AmortizacionAcumulada, value); }
        }
        
        private double? _ValorNetoContable;
        public double? ValorNetoContable
        {
            get { return _ValorNetoContable; }
            set { SetValue(ref _ValorNetoContable, value); }
        }
        
        private string? _Moneda;
        public string? Moneda
        {
            get { return _Moneda; }
            set { SetValue(ref _Moneda, value); }
        }

        /// <summary>
        /// Copied from Objeto on load. Aplicar sets it to true after the popup has been popped.
        /// </summary>
        private bool _PendienteSinc;
        public bool PendienteSinc
        {
            get { return _PendienteSinc; }
            set { SetValue(ref _PendienteSinc, value); }
        }
        
        /// <summary>
        /// Callbacks supplied by the caller. They are run after every change to ListaObjetos, in
        /// this order, so the owner can flag its data as modified and re-sort.
        /// </summary>
        private readonly Action MarcarModificada;
        private readonly Action OrdenarObjetos;

        private bool _MostrarBotonEliminarObjeto = true;
        public bool MostrarBotonEliminarObjeto
        {
            // Visible only when the stored flag is true and the user also holds the delete-object
            // token. The token is checked on every read.
            get { return _MostrarBotonEliminarObjeto && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_ELIMINAR_OBJETO); }
            set { SetValue(ref _MostrarBotonEliminarObjeto, value); }
        }

        private bool _MostrarCargando = true;
        public bool MostrarCargando
        {
            get { return _MostrarCargando; }
            set { SetValue(ref _MostrarCargando, value); }
        }

        private bool _MostrarBotonesFiltrarOts = true;
        public bool MostrarBotonesFiltrarOts
        {
            // Same pattern as the delete button, using the advanced QR object-reading token.
            get { return _MostrarBotonesFiltrarOts && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_LECTURA_QR_OBJETOS_AVANZADA); }
            set { SetValue(ref _MostrarBotonesFiltrarOts, value); }
        }

        private double _AlturaSolapaGeneralFichaObjeto;

        public double AlturaSolapaGeneralFichaObjeto
        {
            // A stored -1 is reported as 1 and any other value passes through. For example, -1
            // reads as 1 and 250 reads as 250.
            get { return _AlturaSolapaGeneralFichaObjeto == -1 ? 1 : _AlturaSolapaGeneralFichaObjeto; }
            set { SetValue(ref _AlturaSolapaGeneralFichaObjeto, value); }
        }

        /// <summary>
        /// Set to true only after the server copy of the object has been fetched successfully.
        /// </summary>
        private bool _MostrarCamposOnline = false;
        public bool MostrarCamposOnline
        {
            get { return _MostrarCamposOnline; }
            set { SetValue(ref _MostrarCamposOnline, value); }
        }

        /// <summary>
        /// Starts true and is recomputed by each OcultarMostrar handler as whether the three groups
        /// hold zero documents in total. VisibilidadSolapas reads it to show or hide the Documents
        /// tab.
        /// </summary>
        private bool _DocumentosVacio = true;
        public bool DocumentosVacio
        {
            get { return _DocumentosVacio; }
            set { SetValue(ref _DocumentosVacio, value); }
        }
        
        /// <summary>
        /// Contains only the groups that hold at least one document. It is replaced with a new
        /// collection on each document load.
        /// </summary>
        private ObservableCollectionFast<InterfazClasificacionDocumento> _DocumentosClasificados;
        public ObservableCollectionFast<InterfazClasificacionDocumento> DocumentosClasificados
        {
            get
            {
                return _DocumentosClasificados;
            }
            set
            {
                SetValue(ref _DocumentosClasificados, value);
            }
        }
        
        private bool _MostrarPestanaDocumentos = false;
        public bool MostrarPestanaDocumentos
        {
            // Requires the online-object token in addition to the stored flag.
            get { return _MostrarPestanaDocumentos && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_OBTENER_OBJETO_ONLINE); }
            set
            {
                SetValue(ref _MostrarPestanaDocumentos, value);
                // If the Documents tab (index 1) is hidden while it is selected, the selection
                // falls back to General (index 0).
                if(SolapaSeleccionada == 1 && value == false)
                    SolapaSeleccionada = 0;
            }
        }

        private bool _MostrarPestanaAtributosLibres = false;

        public bool MostrarPestanaAtributosLibres
        {
            // Requires the online-object token in addition to the stored flag.
            get { return _MostrarPestanaAtributosLibres && UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_OBTENER_OBJETO_ONLINE); }
            set
            {
                SetValue(ref _MostrarPestanaAtributosLibres, value);
                // If the free-attributes tab (index 2) is hidden while it is selected, the
                // selection falls back to General (index 0).
                if(SolapaSeleccionada == 2 && value == false)
                    SolapaSeleccionada = 0;
            }
        }
        
        private List<AtributoLibre> _AtributosLibres;
        public List<AtributoLibre> AtributosLibres
        {
            get { return _AtributosLibres; }
            set { SetValue(ref _AtributosLibres, value); }
        }

        /// <summary>
        /// The three groups start with empty lists, so ComprobarImagenesLocal and the
        /// OcultarMostrar handlers can enumerate them before any document load.
        /// CargarDatosSolapaFichaObjetoDocumentos later replaces them.
        /// </summary>
        private InterfazClasificacionDocumento ListaDocumentos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.documentos"), new List<InterfazDocumento>());
        private InterfazClasificacionDocumento ListaImagenes = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.imagenes"), new List<InterfazDocumento>());
        private InterfazClasificacionDocumento ListaOtrosArchivos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.otros"), new List<InterfazDocumento>());
        
        /// <summary>
        /// Used to edit or view an object already in the list. LoadDataAsync is started but not
        /// awaited, so the constructor returns while loading continues.
        /// </summary>
        public PopupFichaObjetoModeloVista(ObservableCollection<Objeto> listaObjetos, Objeto objeto, OperacionFicha operacion, Action marcarModificada, Action ordenarObjetos, List<Objeto> listaObjetosEliminados)
        {
            ListaObjetos = listaObjetos;
            Objeto = objeto;
            Operacion = operacion;
            MarcarModificada = marcarModificada;
            OrdenarObjetos = ordenarObjetos;
            ListaObjetosEliminados = listaObjetosEliminados;
            LoadDataAsync();
        }
        
        /// <summary>
        /// Without an object, Objeto stays null. CargarObjeto then only sets the title and tab
        /// visibility, and AnadirObjeto builds a new object from the entered Id.
        /// </summary>
        public PopupFichaObjetoModeloVista(ObservableCollection<Objeto> listaObjetos, OperacionFicha operacion, Action marcarModificada, Action ordenarObjetos, List<Objeto> listaObjetosEliminados)
        {
            Operacion = operacion;
            
            ListaObjetos = listaObjetos;
            MarcarModificada = marcarModificada;
            OrdenarObjetos = ordenarObjetos;
            ListaObjetosEliminados = listaObjetosEliminados;
            LoadDataAsync();
        }
        
        /// <summary>
        /// Takes no list or callbacks, so ListaObjetos, ListaObjetosEliminados, MarcarModificada
        /// and OrdenarObjetos stay null with this constructor.
        /// </summary>
        public PopupFichaObjetoModeloVista(Objeto objeto, OperacionFicha operacion)
        {
            Objeto = objeto;
            Operacion = operacion;
            LoadDataAsync();
        }
        
        public override void OnStart()
        {
            base.OnStart();

            // The document files are rechecked against local storage each time the page starts.
            // The task is started without awaiting it.
            RenleZa.Nucleo.Elementos.TaskExtensions.SafeFireAndForget(ComprobarImagenesLocal(), false);
        }

        public override void OnResume()
        {
            base.OnResume();

            // Runs the same recheck when the page resumes.
            RenleZa.Nucleo.Elementos.TaskExtensions.SafeFireAndForget(ComprobarImagenesLocal(), false);
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// The base load completes before CargarObjeto fills the sheet.
        /// </summary>
        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            await CargarObjeto();
        }

        /// <summary>
        /// Proceeds only when DisableClick returns true. The finally block re-enables clicks even
        /// if closing the popup throws.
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
                    Log.e("Error al cerrar PopupFichaObjetoModeloVista.", e);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Validates first. On success the callbacks run before the popup is popped, and
        /// PendienteSinc is set afterwards. Any exception is logged and shown as a generic error
        /// toast.
        /// </summary>
        private void Aplicar()
        {
            if (DisableClick())
            {
                try
                {
                    if (ComprobarDatosFicha())
                    {
                        MarcarModificada();
                        OrdenarObjetos();

                        BasePopup.PopPopup();

                        PendienteSinc = true;
                    }
                }
                catch (Exception e)
                {
                    Log.e("Error al buscar PopupFichaObjetoModeloVista.", e);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }
        
        /// <summary>
        /// Returns false in two cases. The first is when Id is empty, which notifies that required
        /// fields are missing. The second is when another list entry already has the same Id.
        /// Example: the list holds Ids 5 and 7 and object 5 is being modified. Keeping Id 5 passes,
        /// because entry 5 matches the original Objeto.Id and is skipped. Changing Id to 7 matches
        /// entry 7 and shows the alert. In Alta, entering 5 is rejected.
        /// </summary>
        private bool ComprobarDatosFicha()
        {
            if (!Id.HasValue)
            {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                return false;
            }

            // The list is copied with ToList and the copy is scanned. The exemption applies only
            // in Modificacion, and only to entries whose Id equals Objeto's original Id.
            bool existeObj = ListaObjetos.ToList().Exists(obj => obj.Id.Equals(Id) && !(Operacion == OperacionFicha.Modificacion && obj.Id.Equals(Objeto?.Id)));
            if (existeObj)
            {
                UtilidadesDialogos.Alerta(Traductor.Traducir("mensajes.objeto.introducido"));
                return false;
            }
            
            
            return true;
        }
        
        /// <summary>
        /// Creates a minimal object carrying only the entered Id and a name. Referencia is empty,
        /// Validado is null and PendienteSinc is true. The object is then added, the callbacks run,
        /// a toast confirms it and the popup closes.
        /// </summary>
        private void AnadirObjeto()
        {
            try
            {
                if (ComprobarDatosFicha())
                {
                    // For a null or empty Nombre the comparison is false, so the translated
                    // not-applicable text is used as the name.
                    string nombre = Nombre?.Length > 0 ? Nombre : Traductor.Traducir("popupFichaObjeto.noAplica");
                    Objeto objeto = new Objeto()
                        { Id = Id, Nombre = nombre, Referencia = "", Validado = null, PendienteSinc = true};
                    
                    ListaObjetos.Add(objeto);
                    
                    MarcarModificada();
                    OrdenarObjetos();
                    
                    UtilidadesDialogos.Toast(Traductor.Traducir("mensajes.objeto.anadido", Id.ToString()));
                    
                    BasePopup.PopPopup();
                }
            }
            catch (Exception e)
            {
                Log.e("Error al guardar objeto en PopupFichaObjetoModeloVista.", e);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                
            }
        }

        /// <summary>
        /// Shows the loader, sets the title, and fills the sheet when an Objeto exists. With no
        /// Objeto it still runs VisibilidadSolapas and hides the loader.
        /// </summary>
        private async Task CargarObjeto()
        {
            ServicioObjeto servicioObjeto = new ServicioObjeto();
            switch (Operacion)
            {
                case OperacionFicha.Alta:
                    Titulo = Traductor.Traducir("popupFichaObjeto.tituloAlta");
                    break;
                case OperacionFicha.Modificacion:
                    Titulo = Traductor.Traducir("popupFichaObjeto.tituloModificacion");
                    break;
                case OperacionFicha.Consulta:
                    Titulo = Traductor.Traducir("popupFichaObjeto.tituloVisualizacion");
                    break;
            }
            MostrarCargando = true;

            if (Objeto != null)
            {
                
                try
                {   //Se obtiene la informacion del objeto de servidor
                    // Despite the variable's name, a true value means the object will be requested
                    // from the server. This requires the online-object token and then a reachable
                    // server.
                    bool obtenerObjetoOffline = UtilidadesSeguridad.UsuarioTieneTokenFuncionalidad(Constantes.TOKEN_FUNCIONALIDAD_OBTENER_OBJETO_ONLINE);
                    if(obtenerObjetoOffline)
                        obtenerObjetoOffline = await UtilidadesServicioWeb.HayConexionServidor();

                    if (obtenerObjetoOffline)
                    {
                        // From here on, Objeto refers to the server instance rather than the one
                        // passed in.
                        Objeto = await servicioObjeto.ObtenerObjetoServidor(Objeto.Id);
                        MostrarCamposOnline = true;
                    }
                }
                catch (WebServiceException we) //Si el objeto es nuevo lo buscamos en el servidor y nos aparecerá error 404
                {
                    // Only a NotFound status logs and alerts. Any other WebServiceException is
                    // swallowed, and the local copy's fields are used. Other exception types are
                    // not caught here.
                    if (HttpStatusCode.NotFound.Equals(we.HttpStatusCode))
                    {
                        Log.e("No se ha encontrado el objeto en servidor.", we);
                        await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("popupFichaObjeto.objetoNoExiste"));
                        MostrarCargando = false;
                    }
                }
                //Se imprime la informacion del objeto desde servidor o local
                Id = Objeto.Id;
                // The fields are copied from whichever instance Objeto now holds, the server copy
                // or the local one.
                Nombre = Objeto.Nombre;
                Referencia = Objeto.Referencia;
                IdFamilia = Objeto.IdFamilia;
                NombreFamilia = Objeto.NombreFamilia;
                NombreIdentificadorEspacio = Objeto.NombreIdentificadorEspacio;
                NombreIdentificadorZona = Objeto.NombreIdentificadorZona;
                NombreCatalogo = Objeto.NombreCatalogo;
                FechaAlta = Objeto.FechaAlta;
                FechaRecepcion = Objeto.FechaRecepcion;
                FechaInstalacion = Objeto.FechaInstalacion;
                IdEstado = Objeto.IdEstado;
                NombreEstado = Objeto.NombreEstado;
                CaracteristicasTecnicas = Objeto.CaracteristicasTecnicas;
                Ubicacion = Objeto.Ubicacion;
                Marca = Objeto.Marca;
                Modelo = Objeto.Modelo;
                NumeroSerie = Objeto.NumeroSerie;
                Observaciones = Objeto.Observaciones;
                    
                Unidades = Objeto.Unidades;
                CosteUnitario = Objeto.CosteUnitario;
                AmortizacionAcumulada = Objeto.AmortizacionAcumulada;
                ValorNetoContable = Objeto.ValorNetoContable;
                Moneda = Objeto.Moneda;
                    
                PendienteSinc = Objeto.PendienteSinc;
                // The order of these additions sets the indices used by the switch below.
                List<string> lista = new List<string>();
                lista.Add(Traductor.Traducir("popupFichaObjeto.estado.noValidado"));
                lista.Add(Traductor.Traducir("popupFichaObjeto.estado.validado"));
                lista.Add(Traductor.Traducir("popupFichaObjeto.estado.incorrecto"));
                int resultado;
                // Maps true to 1 (validated), false to 2 (incorrect) and null to 0 (not
                // validated). That index then picks the display text.
                switch (Objeto.Validado)
                {
                    case true: //1
                        resultado = 1;
                        break;
                    case false: //2
                        resultado = 2;
                        break;
                    default:
                        resultado = 0;
                        break;
                }
                ListaEstadosValidacion = lista;
                Validado = ListaEstadosValidacion[resultado];

                // Rebuilds the document groups and orders the free attributes. VisibilidadSolapas
                // depends on the results of both.
                CargarDatosSolapaFichaObjetoDocumentos(Objeto.Documentos);
                CargarDatosSolapaOTAtributosLibres(Objeto.AtributosLibres);
            
            }
            // Tab visibility is decided only after DocumentosVacio and AtributosLibres have been
            // set.
            VisibilidadSolapas();
            MostrarCargando = false;
        }
        
        /// <summary>
        /// Temporary files are removed before rebuilding. Documents are sorted into three new
        /// groups, and a fresh DocumentosClasificados is created before the handlers run, because
        /// they add to and remove from it. Each handler is subscribed and then called once to fill
        /// the collection.
        /// </summary>
        private void CargarDatosSolapaFichaObjetoDocumentos(List<Documento> documentos)
        {
            UtilidadesArchivos.EliminarArchivosEnTemporal();
            List<InterfazDocumento> listaClasificacionDocumentos = new List<InterfazDocumento>();
            List<InterfazDocumento> listaClasificacionImagenes = new List<InterfazDocumento>();
            List<InterfazDocumento> listaClasificacionOtrosArchivos = new List<InterfazDocumento>();
            ClasificarListaDocumentos(documentos, listaClasificacionDocumentos, listaClasificacionImagenes, listaClasificacionOtrosArchivos);

            // Each group keeps the Expandido state of the previous group. It defaults to expanded
            // only when there was no previous group.
            ListaDocumentos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.documentos"), listaClasificacionDocumentos, ListaDocumentos?.Expandido ?? true);
            ListaImagenes = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.imagenes"), listaClasificacionImagenes, ListaImagenes?.Expandido ?? true);
            ListaOtrosArchivos = new InterfazClasificacionDocumento(Traductor.Traducir("fichaOT.documentos.otros"), listaClasificacionOtrosArchivos, ListaOtrosArchivos?.Expandido ?? true);
            
            DocumentosClasificados = new ObservableCollectionFast<InterfazClasificacionDocumento>();
            // Later changes to a group's contents trigger its handler, for example when an image
            // is deleted from VisualizadorImagen. The collection and DocumentosVacio then stay in
            // step.
            ListaDocumentos.CollectionChanged += OcultarMostrarListaDocumentos;
            ListaImagenes.CollectionChanged += OcultarMostrarListaImagenes;
            ListaOtrosArchivos.CollectionChanged += OcultarMostrarListaOtrosArchivos;
            
            OcultarMostrarListaDocumentos();
            OcultarMostrarListaImagenes();
            OcultarMostrarListaOtrosArchivos();
        }
        
        /// <summary>
        /// Sorts the attributes by NombreSolapa. A null or empty list leaves AtributosLibres
        /// unchanged, which keeps the attributes tab hidden on first load.
        /// </summary>
        private void CargarDatosSolapaOTAtributosLibres(List<AtributoLibre> atributosLibres)
        {
            if (atributosLibres != null && atributosLibres.Count > 0)
            {
                AtributosLibres = atributosLibres.OrderBy(atributoLibre => atributoLibre.NombreSolapa).ToList();
            }
        }

        /// <summary>
        /// Removes the group when it is empty and adds it when it is non-empty and absent, so it
        /// appears at most once. Example: with 0 documents, 2 images and 1 other file, this group
        /// is removed and DocumentosVacio becomes false. The default parameters allow a direct call
        /// as well as use as an event handler.
        /// </summary>
        private void OcultarMostrarListaDocumentos(object sender = null, NotifyCollectionChangedEventArgs? e= null)
        {
            if (ListaDocumentos == null || ListaDocumentos.NumeroDocumentos == 0)
                DocumentosClasificados.Remove(ListaDocumentos);
            else
            {
                // A group re-added later goes to the end of DocumentosClasificados. On load, the
                // order is documents, images, other files.
                if (!DocumentosClasificados.Contains(ListaDocumentos))
                    DocumentosClasificados.Add(ListaDocumentos);
            }

            DocumentosVacio = ListaDocumentos.NumeroDocumentos + ListaImagenes.NumeroDocumentos + ListaOtrosArchivos.NumeroDocumentos == 0;
        }
        
        /// <summary>
        /// Same show or hide rule as the documents group, applied to the images group.
        /// </summary>
        private void OcultarMostrarListaImagenes(object sender = null, NotifyCollectionChangedEventArgs? e = null)
        {
            if (ListaImagenes == null || ListaImagenes.NumeroDocumentos == 0)
                DocumentosClasificados.Remove(ListaImagenes);
            else
            {
                if (!DocumentosClasificados.Contains(ListaImagenes))
                    DocumentosClasificados.Add(ListaImagenes);
            }
            
            DocumentosVacio = ListaDocumentos.NumeroDocumentos + ListaImagenes.NumeroDocumentos + ListaOtrosArchivos.NumeroDocumentos == 0;
        }
        
        /// <summary>
        /// Same show or hide rule, applied to the other-files group.
        /// </summary>
        private void OcultarMostrarListaOtrosArchivos(object sender = null, NotifyCollectionChangedEventArgs? e = null)
        {
            if (ListaOtrosArchivos == null || ListaOtrosArchivos.NumeroDocumentos == 0)
                DocumentosClasificados.Remove(ListaOtrosArchivos);
            else
            {
                if (!DocumentosClasificados.Contains(ListaOtrosArchivos))
                    DocumentosClasificados.Add(ListaOtrosArchivos);
            }
            
            DocumentosVacio = ListaDocumentos.NumeroDocumentos + ListaImagenes.NumeroDocumentos + ListaOtrosArchivos.NumeroDocumentos == 0;
        }
        
        /// <summary>
        /// Walks the documents in name order and appends each one to exactly one output list. The
        /// document check is made first, so an extension that counts as both document and image
        /// goes to documents. A null or empty input leaves all three lists empty.
        /// </summary>
        private void ClasificarListaDocumentos(List<Documento> listaDocumentos, List<InterfazDocumento> listaClasificacionDocumentos, List<InterfazDocumento> listaClasificacionImagenes, List<InterfazDocumento> listaClasificacionOtrosArchivos)
        {
            ServicioDocumento servicioDocumento = new ServicioDocumento();
            if (listaDocumentos != null && listaDocumentos.Count > 0)
            {
                foreach (Documento documento in listaDocumentos.OrderBy(documento => documento.Nombre))
                {
                    if (UtilidadesArchivos.EsDocumento(documento.Extension))
                    {
                        listaClasificacionDocumentos.Add(new InterfazDocumento(documento));
                    }
                    else if (UtilidadesArchivos.EsImagen(documento.Extension))
                    {
                        Documento<ImageSource> documentoImagen = null;

                        // When the image is stored locally, its image-content version is used.
                        // Otherwise the plain Documento is wrapped.
                        if (servicioDocumento.ExisteDocumentoEnLocal(documento))
                            documentoImagen = servicioDocumento.ObtenerDocumentoImagenDeAlmacenamientoLocal(documento);

                        listaClasificacionImagenes.Add(new InterfazDocumento(documentoImagen ?? documento));
                    }
                    else
                    {
                        listaClasificacionOtrosArchivos.Add(new InterfazDocumento(documento));
                    }
                }
            }
        }
        
        /// <summary>
        /// Assigning these properties can reset SolapaSeleccionada to 0 through their setters.
        /// </summary>
        private void VisibilidadSolapas()
        {
            MostrarPestanaDocumentos = !DocumentosVacio;
            MostrarPestanaAtributosLibres = AtributosLibres != null && AtributosLibres.Count > 0;
        }

        /// <summary>
        /// Acts only after the user confirms. The decision uses the Id property rather than
        /// Objeto.Id.
        /// </summary>
        private async Task EliminarObjeto()
        {
            if (await PreguntaEliminarObjeto())
            {
                BaseDatosOTObjeto baseDatosOTObjeto = new BaseDatosOTObjeto();

                // Objects with no Id are only removed from the list. Those with an Id are flagged
                // and queued in ListaObjetosEliminados.
                if (Id != null)
                {
                    Objeto.PendienteSinc = true;
                    Objeto.EliminarDeServidor = true;
                    ListaObjetosEliminados.Add(Objeto);
                }
                // The removal always happens, followed by the callbacks, the toast and closing the
                // popup.
                ListaObjetos.Remove(Objeto);

                MarcarModificada();
                OrdenarObjetos();

                UtilidadesDialogos.Toast(Traductor.Traducir("popupObjeto.objetoEliminado"));

                CerrarPopup();
            }
        }
        
        /// <summary>
        /// Shows a confirm dialog with translated texts. ConfirmAsync returns true when the accept
        /// button is chosen.
        /// </summary>
        private async Task<bool> PreguntaEliminarObjeto()
        {
            ConfirmConfig dialogoConfirmacionVista = new()
            {
                Title = Traductor.Traducir("popupObjeto.tituloEliminarObjeto"),
                Message = Traductor.Traducir("popupObjeto.preguntaEliminarObjeto"),
                OkText = Traductor.Traducir("general.aceptar"),
                CancelText = Traductor.Traducir("general.cancelar"),
            };
            return await UserDialogs.Instance.ConfirmAsync(dialogoConfirmacionVista);

        }
        
        /// <summary>
        /// Uses the same click guard as Cancelar. EliminarObjeto and both navigation flows close
        /// the popup through it.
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
        
        private async Task AbrirPopupDocumento(InterfazDocumento interfazDocumento, OperacionFicha? operacion = null)
        {
            // Does nothing when clicks are blocked or a PopupDocumentoVista is already the top
            // modal page. This prevents opening it twice.
            if (CanClick() && !UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupDocumentoVista)))
            {
                try
                {
                    DisableClick();
                    // The document popup is opened in Consulta mode.
                    BasePopup.PushPopup(new PopupDocumentoVista(interfazDocumento, OperacionFicha.Consulta));
                }
                catch (Exception e)
                {
                    await TratarExcepcionAsync(e, "Error al abrir popupTareaVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        /// <summary>
        /// Checks every document in the three groups. If File.Exists is false, which it also is for
        /// a null Path, the document is passed to ServicioDocumento.ActualizarPath with null.
        /// Either way an Imagen change is raised so bound thumbnails refresh.
        /// </summary>
        private async Task ComprobarImagenesLocal()
        {
            foreach (InterfazDocumento iDocumento in ListaDocumentos)
            {
                if (!File.Exists(iDocumento.GetDocumento().Path))
                {
                    await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);
                }

                iDocumento.OnPropertyChanged("Imagen");
            }

            foreach (InterfazDocumento iDocumento in ListaImagenes)
            {
                if (!File.Exists(iDocumento.GetDocumento().Path))
                {
                    await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);
                }

                iDocumento.OnPropertyChanged("Imagen");
            }

            foreach (InterfazDocumento iDocumento in ListaOtrosArchivos)
            {
                if (!File.Exists(iDocumento.GetDocumento().Path))
                {
                    await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);
                }

                iDocumento.OnPropertyChanged("Imagen");
            }

        }
        
        private async Task AbrirDocumento(InterfazDocumento iDocumento)
        {
            // Skips when clicks are blocked or a VisualizadorImagen is already on top. Once past
            // the guard, clicks are disabled until the finally block runs.
            if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(VisualizadorImagen)))
            {
                DisableClick();
                try
                {
                Documento documento = iDocumento.GetDocumento();
                Documento<ImageSource> documentoImagen = documento as Documento<ImageSource>;
                // First case: image content is already in memory, so it is shown in a modal
                // viewer. The viewer's delete callback removes the item from ListaImagenes, which
                // fires that group's CollectionChanged handler.
                if (documentoImagen != null && documentoImagen.Contenido != null)
                {
                    VisualizadorImagen visualizadorImagen =
                        new VisualizadorImagen(documentoImagen.Contenido, (documento.Id == null), documento.Nombre + "." + documento.Extension)
                        {
                            EliminarImagen = () =>
                            {
                                ListaImagenes.Remove(iDocumento);
                            }
                        };
                    await Application.Current.MainPage.Navigation.PushModalAsync(visualizadorImagen);
                }
                else if (documento?.Path != null)
                {
                    // Second case: a Path is known. A missing file only has its path updated and
                    // its image refreshed. An existing file is opened with the system's default
                    // app.
                    if (!File.Exists(documento.Path))
                    {
                        await ServicioDocumento.ActualizarPath(iDocumento.GetDocumento(), null);

                        iDocumento.OnPropertyChanged("Imagen");
                    }
                    else
                    {
                        await Launcher.OpenAsync(new OpenFileRequest
                        {
                            File = new ReadOnlyFile(documento?.Path)
                        });
                    }
                }
                else if (await UtilidadesServicioWeb.HayConexionServidor())
                {
                    // Third case: there is no content and no path, but the server is reachable.
                    // The document is downloaded as an image or as a stream depending on its
                    // extension and stored back in the wrapper. The loading flag is cleared on
                    // success and on failure.
                    try
                    {
                        UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.descargandoDocumento"));
                            
                        iDocumento.MostrarCargando = true;
                        ServicioDocumento servicioDocumento = new ServicioDocumento();
                        if (UtilidadesArchivos.EsImagen(documento.Extension))
                        {
                            Documento<ImageSource> documentoDesdeServidor;
                            documentoDesdeServidor = await servicioDocumento.ObtenerDocumentoImagen(documento);
                            iDocumento.SetDocumento(documentoDesdeServidor);
                        }
                        else
                        {
                            Documento<MemoryStream> documentoDesdeServidor;
                            documentoDesdeServidor = await servicioDocumento.ObtenerDocumento(documento);
                            iDocumento.SetDocumento(documentoDesdeServidor);
                        }

                        iDocumento.MostrarCargando = false;
                    }
                    catch (Exception e)
                    {
                        iDocumento.MostrarCargando = false;
                        await TratarExcepcionAsync(e, "Error al descargar el documento.");
                    }
                }
                else
                {
                    // Fourth case: no local data and no connection, so only a toast is shown.
                    UtilidadesDialogos.Toast(Traductor.Traducir("fichaOT.error.sinConexionDescargarDocumento"));
                }
                }
                finally
                {
                    EnableClick();
                }
            }
        }
        
        /// <summary>
        /// Each getter builds a new command object every time it is read.
        /// </summary>
        public ICommand CommandCancelar => new Command(Cancelar);
        public ICommand CommandAplicar => new Command(Aplicar);
        public ICommand CommandAnadir => new Command(AnadirObjeto);
        public IAsyncCommand CommandEliminarObjeto => new AsyncCommand(EliminarObjeto);
        /// <summary>
        /// The lambda supplies only the document, so the optional operacion argument keeps its
        /// default.
        /// </summary>
        public IAsyncCommand<InterfazDocumento> CommandSeleccionarDocumento => new AsyncCommand<InterfazDocumento>(iDocumento => AbrirPopupDocumento(iDocumento));
        public IAsyncCommand<InterfazDocumento> CommandAbrirDocumento => new AsyncCommand<InterfazDocumento>(AbrirDocumento);
        public IAsyncCommand CommandInformarFiltroBuscarOts => new AsyncCommand(InformarFiltroBuscarOts);
        public IAsyncCommand CommandInformarFiltroMisOts => new AsyncCommand(InformarFiltroMisOts);
        #region FILTRO MIS OTS
        /// <summary>
        /// Starts the search at the last page of the main navigation stack.
        /// </summary>
        private async Task InformarFiltroMisOts()
        {
            Page topPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
            await NavegarFiltroMisOts(topPage);
        }
        
        /// <summary>
        /// Recurses until it finds a page bound to MisOTsModeloVista. A flyout page is searched
        /// through its Detail, a navigation page through its CurrentPage, and the main page pushes
        /// MisOTsVista and then retries on the new top. Any other page is popped, and the search
        /// retries on the page below. On a match it closes the popup, copies the saved filters,
        /// adds the object's filters and reloads the list.
        /// </summary>
        private async Task NavegarFiltroMisOts(Page page)
        {
            MisOTsModeloVista vm = page.BindingContext as MisOTsModeloVista;
            if (vm != null)
            {
                CerrarPopup();
        
                //Se cargan los Ajustes creados por el usuario
                Dictionary<string, object> filtros = new Dictionary<string, object>(Ajustes.FiltrosMisOTs);
                RellenerFiltroInformacionObjeto(filtros);
                vm.Filtros = filtros;
                
                // By this point filtros always holds the two object keys, so the alert depends
                // only on filtrosPorDefecto.
                vm.MostrarFiltroAlerta = filtros.Count > 0 && !PopupFiltrosModeloVista.filtrosPorDefecto(filtros, false);
        
                //Realizamos la busqueda
                await vm.LoadDataAsync().CheckFire(vm.VistaCancellationToken);
            }
            else if (page is FlyoutPage flyoutPage)
            {
                await NavegarFiltroMisOts(flyoutPage.Detail);
            }
            else if (page is NavigationPage navigationPage)
            {
                await NavegarFiltroMisOts(navigationPage.CurrentPage);
            }
            else if(page.BindingContext is PaginaPrincipalModeloVista)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new MisOTsVista());
                page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                await NavegarFiltroMisOts(page);
                
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopAsync();
                page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                await NavegarFiltroMisOts(page);
                
            }
        }
        #endregion FILTRO MIS OTS
        
        #region FILTRO_BUSCAR_OTS
        /// <summary>
        /// Unlike the My OTs flow, this one requires a server connection. Without one it only shows
        /// an alert.
        /// </summary>
        private async Task InformarFiltroBuscarOts()
        {
            if (await UtilidadesServicioWeb.HayConexionServidor())
            {
                Page topPage = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                await NavegarFiltroBuscarOts(topPage);
            }
            else
            {
                await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("popupFichaObjeto.error.listaOtsSinConexion"));
            }
        }
        
        /// <summary>
        /// Mirrors NavegarFiltroMisOts for ListaOTsModeloVista. It uses the ListaOTs saved filters
        /// and pushes ListaOTsVista from the main page.
        /// </summary>
        private async Task NavegarFiltroBuscarOts(Page page)
        {
            ListaOTsModeloVista vm = page.BindingContext as ListaOTsModeloVista;
            if (vm != null)
            {
                CerrarPopup();
        
                //Se cargan los Ajustes creados por el usuario
                Dictionary<string, object> filtros = new Dictionary<string, object>(Ajustes.FiltrosListaOTs);
                RellenerFiltroInformacionObjeto(filtros);
                vm.Filtros = filtros;
                
                // filtros always contains the object keys here, so the alert depends only on
                // filtrosPorDefecto.
                vm.MostrarFiltroAlerta = filtros.Count > 0 && !PopupFiltrosModeloVista.filtrosPorDefecto(filtros, false);
        
                //Realizamos la busqueda
                await vm.LoadDataAsync().CheckFire(vm.VistaCancellationToken);
            }
            else if (page is FlyoutPage flyoutPage)
            {
                await NavegarFiltroBuscarOts(flyoutPage.Detail);
            }
            else if (page is NavigationPage navigationPage)
            {
                await NavegarFiltroBuscarOts(navigationPage.CurrentPage);
            }
            else if(page.BindingContext is PaginaPrincipalModeloVista)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new ListaOTsVista());
                page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                await NavegarFiltroBuscarOts(page);
                
            }
            else
            {
                await Application.Current.MainPage.Navigation.PopAsync();
                page = Application.Current.MainPage.Navigation.NavigationStack.LastOrDefault();
                await NavegarFiltroBuscarOts(page);
                
            }
        }
        #endregion FILTRO_BUSCAR_OTS
        
        /// <summary>
        /// Sets or adds the two object keys in the copied filter dictionary. Values come from
        /// Objeto, not from the edited fields. The reference takes the first non-null of
        /// Referencia, NombreIdentificador and Nombre. For example, with Referencia null and
        /// NombreIdentificador set, NombreIdentificador is used, and an empty string still counts
        /// as a value.
        /// </summary>
        private void RellenerFiltroInformacionObjeto(Dictionary<string, object> listaFiltros)
        {
            if (listaFiltros.ContainsKey("id_objeto"))
                listaFiltros["id_objeto"] = Objeto.Id;
            else
                listaFiltros.Add("id_objeto", Objeto.Id);
            
            if (listaFiltros.ContainsKey("referencia_nombre_objeto"))
                listaFiltros["referencia_nombre_objeto"] = Objeto.Referencia ?? Objeto.NombreIdentificador ?? Objeto.Nombre;
            else
                listaFiltros.Add("referencia_nombre_objeto", Objeto.Referencia ?? Objeto.NombreIdentificador ?? Objeto.Nombre);
        }
    }
}
