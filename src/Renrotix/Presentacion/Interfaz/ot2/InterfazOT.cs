/*
 * Wraps one work-order model (OT) for binding in lists. Most properties read straight from the
 * wrapped object and write through SetValue from InterfazBase. Derived flags combine model fields
 * with user preferences and the server version. SetOT swaps the model and re-notifies every
 * binding, so one wrapper can show a refreshed OT. Selection is forwarded to ActionOTSeleccionada
 * only when the order can be assigned or unassigned, and a lock-guarded flag stops the sync-error
 * popup from opening twice.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.ot2;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.Interfaz.ot2
{
    public class InterfazOT : InterfazBase
    {
        private bool mostrarDesasignar;
        private bool _Seleccionada;

        /// <summary>
        /// Every pass-through property dereferences this field, so it must be set before any
        /// binding reads; both constructors set it through SetOT.
        /// </summary>
        private Nucleo.Modelo.ot2.OT OT;
        /// <summary>
        /// Receives the current Seleccionada value when CommandSeleccionar runs on an assignable or
        /// unassignable order.
        /// </summary>
        public Action<bool> ActionOTSeleccionada;
        public Func<Task> FuncRecargarListaMisOTs;

        public bool Modificado { get; set; }
        public long? Id { get { return OT.Id; } set { SetValue(valor => OT.Id = valor, value); } }
        public string Asunto { get { return OT.Asunto; } set { SetValue(valor => OT.Asunto = valor, value); } }
        public string Observaciones { get { return OT.Observaciones; } set { SetValue(valor => OT.Observaciones = valor, value); } }
        public SolicitudTipo SolicitudTipo { get { return OT.SolicitudTipo; } set { SetValue(valor => OT.SolicitudTipo = valor, value); } }
        public Nucleo.Modelo.ot2.Prioridad Prioridad { get { return OT.Prioridad; } set { SetValue(valor => OT.Prioridad = valor, value); } }
        public EstadoOT EstadoOT { get { return OT.EstadoOT; } set { SetValue(valor => OT.EstadoOT = valor, value); } }
        public long? HorasPeriodicidad { get { return OT.HorasPeriodicidad; } set { SetValue(valor => OT.HorasPeriodicidad = valor, value); } }
        public string Periodicidad { get { return OT.Periodicidad; } set { SetValue(valor => OT.Periodicidad = valor, value); } }
        public double? TotalHoras { get { return OT.TotalHoras; } set { SetValue(valor => OT.TotalHoras = valor, value); } }
        /// <summary>
        /// Both flags run the same check of Ajustes.VersionRenrotix against
        /// Constantes.VERSION_RENROTIX_12_6, evaluated on every read.
        /// </summary>
        public bool MostrarTotalHoras => UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6);
        public bool MostrarIconoAppSesionBloq => UtilidadesSeguridad.ComprobarVersionRenrotixMayorIgual(Ajustes.VersionRenrotix, Constantes.VERSION_RENROTIX_12_6);

        /// <summary>
        /// Routine orders show the translated routines label. Other orders show their request
        /// type's name, or null when there is no SolicitudTipo.
        /// </summary>
        public string TipoOT { get { return OT.Rutinaria ? Traductor.Traducir("categoriaOT.rutinas") : OT?.SolicitudTipo?.Nombre; } }

        /// <summary>
        /// Each date setter also raises Fecha, since Fecha is derived from both dates.
        /// </summary>
        public DateTime? FechaInicioPrevista { get { return OT.FechaInicioPrevista; } set { SetValue(valor => OT.FechaInicioPrevista = valor, value); OnPropertyChanged(nameof(Fecha)); } }
        public DateTime? FechaCreacion { get { return OT.FechaCreacion; } set { SetValue(valor => OT.FechaCreacion = valor, value); OnPropertyChanged(nameof(Fecha)); } }
        /// <summary>
        /// The planned start wins: an order with no FechaInicioPrevista shows its FechaCreacion,
        /// and with neither date Fecha is null.
        /// </summary>
        public DateTime? Fecha => FechaInicioPrevista ?? FechaCreacion;

        public string NombreIdentificadorEspacio { get { return OT.NombreIdentificadorEspacio; } set { SetValue(valor => OT.NombreIdentificadorEspacio = valor, value); } }
        public string NombreIdentificadorObjetoAplicaA { get { return OT.NombreIdentificadorObjetoAplicaA; } set { SetValue(valor => OT.NombreIdentificadorObjetoAplicaA = valor, value); } }
        public string NombreIdentificadorObjetoOT { get { return OT.NombreIdentificadorObjetoOT; } set { SetValue(valor => OT.NombreIdentificadorObjetoOT = valor, value); } }
        public string NombreGrupoTecnicos { get { return OT.NombreGrupoTecnicos; } set { SetValue(valor => OT.NombreGrupoTecnicos = valor, value); } }
        public string NombreFamilia { get { return OT.NombreFamilia; } set { SetValue(valor => OT.NombreFamilia = valor, value); } }
        public string NombreGama { get { return OT.NombreGama; } set { SetValue(valor => OT.NombreGama = valor, value); } }
        public string NombreTipoGama { get { return OT.NombreTipoGama; } set { SetValue(valor => OT.NombreTipoGama = valor, value); } }
        public string NombreServicioTipo { get { return OT.NombreServicioTipo; } set { SetValue(valor => OT.NombreServicioTipo = valor, value); } }
        public string SiglasUsuarioTecnicoResponsable { get { return OT.SiglasUsuarioTecnicoResponsable; } set { SetValue(valor => OT.SiglasUsuarioTecnicoResponsable = valor, value); } }

        public bool EnLocal => OT.EnLocal;
        public bool PendienteSinc { get { return OT.PendienteSinc; } set { SetValue(valor => OT.PendienteSinc = valor, value); } }
        public long? IdAppSesionBloq { get { return OT.IdAppSesionBloq; } set { SetValue(valor => OT.IdAppSesionBloq = valor, value); } }
        public bool AppSesionBloq => OT.IdAppSesionBloq.HasValue;
        public bool ErrorSinc { get { return OT.ErrorSinc; } set { SetValue(valor => OT.ErrorSinc = valor, value); } }
        public string NombreCategoriaSolicitud 
        {
            get 
            {
                // Routine status is checked first, so a routine order gets the routines label
                // whatever its request type. Otherwise the category id is matched against
                // Correctivo, Preventivo and Servicios; a missing SolicitudTipo or an unknown id
                // gives null.
                if (OT.Rutinaria)
                    return Traductor.Traducir("categoriaOT.rutinas");
                else if (Nucleo.Modelo.ot2.Categoria.Correctivo.Id.Equals(OT.SolicitudTipo?.IdCategoriaSolicitudOT))
                    return Nucleo.Modelo.ot2.Categoria.Correctivo.Nombre;
                else if (Nucleo.Modelo.ot2.Categoria.Preventivo.Id.Equals(OT.SolicitudTipo?.IdCategoriaSolicitudOT))
                    return Nucleo.Modelo.ot2.Categoria.Preventivo.Nombre;
                else if (Nucleo.Modelo.ot2.Categoria.Servicios.Id.Equals(OT.SolicitudTipo?.IdCategoriaSolicitudOT))
                    return Nucleo.Modelo.ot2.Categoria.Servicios.Nombre;
                else return null;
            }  
        }

        /// <summary>
        /// Asignable needs a non-local order and Desasignable a local one, so at most one is true.
        /// Desasignable also needs the constructor that sets mostrarDesasignar.
        /// </summary>
        public bool Asignable => OT.Asignable && !(OT.EnLocal);
        /// <summary>
        /// An order is shown as locked only when it is not local and IdAppSesionBloq has a value.
        /// </summary>
        public bool OtBloqueada => !EnLocal && AppSesionBloq;
        public bool Desasignable => mostrarDesasignar && OT.EnLocal;

        public bool Seleccionada
            { get { return _Seleccionada; } set { SetValue(ref _Seleccionada, value); } }

        public string CodigoDivisa 
        { 
            get => OT.CodigoDivisa; 
            set => SetValue((valor) => OT.CodigoDivisa = valor, value); 
        }

        /// <summary>
        /// DisableClick clears this flag and EnableClick restores it. _SyncLock guards both, so two
        /// quick calls cannot both claim the click.
        /// </summary>
        private bool _CanClick = true;
        private readonly object _SyncLock = new object();

        public bool EsProgramada => Nucleo.Modelo.ot2.Categoria.Preventivo.Id.Equals(OT.SolicitudTipo?.IdCategoriaSolicitudOT);
        /// <summary>
        /// The == true makes a null preference count as off, so these two properties never actually
        /// yield null.
        /// </summary>
        public bool? MostrarProveedor => Ajustes.Preferencias.MostrarProveedor == true && !string.IsNullOrEmpty(NombreProveedor);
        public bool? MostrarPeriodicidad => Ajustes.Preferencias.MostrarPeriodicidad == true && !string.IsNullOrEmpty(Periodicidad);

        public bool? MostrarObservacionesOTNoProgramada => Ajustes.Preferencias.MostrarObservacionesOTNoProgramada;

        public string NombreProveedor
        {
            get => OT.NombreProveedor;
            set => SetValue((valor) => OT.NombreProveedor = valor, value);
        }

        public bool CanClick()
        {
            return _CanClick;
        }

        /// <summary>
        /// Returns true only to the caller that switched the flag from enabled to disabled; a
        /// second call before EnableClick gets false.
        /// </summary>
        public bool DisableClick()
        {
            lock (_SyncLock)
            {
                if (!CanClick())
                    return false;

                _CanClick = false;
            }

            return true;
        }

        public void EnableClick()
        {
            lock (_SyncLock)
                _CanClick = true;
        }

        public IAsyncCommand CommandAbrirPopupErrorSinc => new AsyncCommand(AbrirPopupErrorSinc);

        private async Task AbrirPopupErrorSinc()
        {
            // Does nothing while a click is in progress or a PopupErrorSincVista is already on
            // top, so repeated taps do not stack popups.
            if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(PopupErrorSincVista)))
            {
                try
                {
                    DisableClick();
                    await PopupErrorSincVista.PushPopupAsync(new PopupErrorSincVista(OT.MensajeErrorSinc));
                }
                catch (Exception ex)
                {
                    TratarExcepcion(ex, "Error al abrir PopupErrorSinc.");
                }
                finally
                {
                    // Re-enabling in finally keeps a failed push from leaving the item
                    // unclickable.
                    EnableClick();
                }
            }
        }

        public ICommand CommandSeleccionar => new Command(SeleccionarOT);
        private void SeleccionarOT()
        {
            // The else branch runs only when neither assigning nor unassigning applies. In that
            // case a toast with the order id appears only if the item is currently selected;
            // otherwise nothing happens.
            if (Asignable ||  Desasignable)
                ActionOTSeleccionada?.Invoke(Seleccionada);
            else if (Seleccionada && !Asignable)
                UtilidadesDialogos.Toast(Traductor.Traducir("listaOTs.otNoAsignable", OT.Id.ToString()));
        }

        public OT GetOT()
        {
            return OT;
        }

        public void SetOT(OT value)
        {
            // Swapping the model and then refreshing makes every bound property re-read from the
            // new OT.
            OT = value;
            RefrescarVista();
        }

        public void RefrescarVista()
        {
            // Under INotifyPropertyChanged, a null property name tells bindings that all
            // properties may have changed.
            OnPropertyChanged(null);
        }

        /// <summary>
        /// With this overload mostrarDesasignar stays false, so Desasignable is always false.
        /// </summary>
        public InterfazOT(Nucleo.Modelo.ot2.OT ot, Action<bool> actionOTSeleccionada = null)
        {
            SetOT(ot);
            this.ActionOTSeleccionada = actionOTSeleccionada;
        }

        /// <summary>
        /// Sets mostrarDesasignar, which enables Desasignable for local orders, and stores the
        /// list-reload callback.
        /// </summary>
        public InterfazOT(Nucleo.Modelo.ot2.OT ot, Func<Task> funcRecargarListaMisOTs = null, Action<bool> actionOTSeleccionada = null)
        {
            SetOT(ot);
            this.FuncRecargarListaMisOTs = funcRecargarListaMisOTs;
            this.ActionOTSeleccionada = actionOTSeleccionada;
            this.mostrarDesasignar = true;
        }
    }
}
