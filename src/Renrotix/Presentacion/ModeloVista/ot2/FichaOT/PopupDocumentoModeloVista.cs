using System.Windows.Input;
using Controls.UserDialogs.Maui;
using CommunityToolkit.Maui.Views;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Interfaz.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.Elemento.ListaSelector;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Length = CommunityToolkit.Maui.Core.Primitives.Length;

#if ANDROID
using Android.Speech;
using Microsoft.Maui.Controls.Compatibility;
#endif
using RenleZa.Nucleo;
using static RenleZa.Nucleo.Ajustes;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    public class PopupDocumentoModeloVista : BaseModeloVista
    {
        private readonly InterfazDocumento InterfazDocumento;
        private readonly Action<InterfazDocumento> AgregarDocumentoAction;
        private readonly Action<InterfazDocumento> ModificarDocumentoAction;
        private readonly Action<InterfazDocumento, OperacionFicha> EliminarDocumentoAction;

        private OperacionFicha _Operacion;
        public OperacionFicha Operacion
        {
            get { return _Operacion; }
            set { SetValue(ref _Operacion, value); }
        }

        private bool? _DescripcionObligatoria = false;

        public bool? DescripcionObligatoria
        {
            get { return _DescripcionObligatoria; }
            set { SetValue(ref _DescripcionObligatoria, value); }
        }

        private long _IdTipoDocumentoDefecto;

        public long IdTipoDocumentoDefecto
        {
            get { return _IdTipoDocumentoDefecto; }
            set { SetValue(ref _IdTipoDocumentoDefecto, value); }
        }

        private string _Titulo;
        public string Titulo
        {
            get { return _Titulo; }
            set { SetValue(ref _Titulo, value); }
        }

        private string _Nombre;
        public string Nombre
        {
            get { return _Nombre; }
            set { SetValue(ref _Nombre, value); }
        }

        private string _Descripcion;
        public string Descripcion
        {
            get { return _Descripcion; }
            set { SetValue(ref _Descripcion, value); }
        }

        private TipoDocumento _TipoDocumento;
        public TipoDocumento TipoDocumento
        {
            get { return _TipoDocumento; }
            set { SetValue(ref _TipoDocumento, value); }
        }

        public int MaximoCaracteresDescripcion { get; set; } = 2000;

        public PopupDocumentoModeloVista(InterfazDocumento interfazDocumento, OperacionFicha operacion, Action<InterfazDocumento> agregarDocumentoAction, Action<InterfazDocumento> modificarDocumentoAction, Action<InterfazDocumento, OperacionFicha> eliminarDocumentoAction, bool descripcionObligatoria, long idTipoDocumentoDefecto)
        {
            this.InterfazDocumento = interfazDocumento;
            this.Operacion = operacion;
            this.AgregarDocumentoAction = agregarDocumentoAction;
            this.ModificarDocumentoAction = modificarDocumentoAction;
            this.EliminarDocumentoAction = eliminarDocumentoAction;

            if (operacion.Equals(OperacionFicha.Alta) || operacion.Equals(OperacionFicha.Modificacion)) 
            {
                this.DescripcionObligatoria = descripcionObligatoria;
            }

            this.IdTipoDocumentoDefecto = idTipoDocumentoDefecto;

            LoadDataAsync();
        }

        public PopupDocumentoModeloVista(InterfazDocumento interfazDocumento, OperacionFicha operacion)
        {
            this.InterfazDocumento = interfazDocumento;
            this.Operacion = operacion;

            LoadDataAsync();
        }

        public override async Task LoadDataAsync()
        {
            await base.LoadDataAsync();
            await CargarInformacionFicha();
        }

        public void TipoDocumentoSeleccionado(TipoDocumento tipoDocumento)
        {
            this.TipoDocumento = tipoDocumento;
        }

        public IAsyncCommand CommandAlta
        {
            get { return new AsyncCommand(Alta); }
        }

        private async Task Alta()
        {
            if (!DisableClick())
            {
                return;
            }

            try
            {
                if (!ComprobarDatosFicha())
                {
                    return;
                }

                GuardarDocumento();

                await BasePopup.PopPopup();

                AgregarDocumentoAction.Invoke(InterfazDocumento);
            }
            catch (Exception e)
            {
                Log.e($"Error al cerrar el Popup.", e);

                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }

        public IAsyncCommand CommandAplicar
        {
            get { return new AsyncCommand(Aplicar); }
        }

        private async Task Aplicar()
        {
            if (!DisableClick())
            {
                return;
            }

            try
            {
                if (!ComprobarDatosFicha())
                {
                    return;
                }

                GuardarDocumento();

                await BasePopup.PopPopup();

                ModificarDocumentoAction.Invoke(InterfazDocumento);
            }
            catch (Exception e)
            {
                Log.e($"Error al cerrar el Popup.", e);

                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }

        private bool ComprobarDatosFicha()
        {
            if (this.TipoDocumento == null)
            {
                UtilidadesPresentacion.NotificarCamposObligatorios(this);
                return false;
            }

            if (this.DescripcionObligatoria != null)
            {
                if ((bool)this.DescripcionObligatoria && String.IsNullOrEmpty(this.Descripcion))
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios(this);
                    return false;
                }
            }

            return true;
        }

        public IAsyncCommand CommandCancelar
        {
            get { return new AsyncCommand(Cancelar); }
        }

        private async Task Cancelar()
        {
            if (Operacion.Equals(OperacionFicha.Alta))
            {
                if (InterfazDocumento.GetDocumento().Path.Contains(UtilidadesArchivos.PathTemporal))
                {
                    if (await PreguntaEliminarImagen())
                    {
                        CerrarPopup();
                    }
                }
                else
                {
                    CerrarPopup();
                }
            }
            else
            {
                CerrarPopup();
            }
        }

        private void CerrarPopup()
        {
            if (!DisableClick())
            {
                return;
            }

            try
            {
                BasePopup.PopPopup();
            }
            catch (Exception e)
            {
                Log.e($"Error al cerrar el Popup.", e);

                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }

        private void GuardarDocumento()
        {
            Documento documento = InterfazDocumento.GetDocumento();

            if (this.Nombre != null)
            {
                this.InterfazDocumento.Nombre = this.Nombre.Trim();
            }

            if (this.Descripcion != null)
            {
                this.InterfazDocumento.Descripcion = this.Descripcion?.Trim();
            }

            documento.IdTipoDocumento = this.TipoDocumento.Id;
            documento.NombreTipoDocumento = this.TipoDocumento.Nombre;
            this.InterfazDocumento.NombreRecursivoTipoDocumento = this.TipoDocumento.NombreRecursivo;

            InterfazDocumento.PendienteSinc = true;
        }

        private async Task CargarInformacionFicha()
        {
            if (OperacionFicha.Alta.Equals(Operacion))
            {
                Titulo = Traductor.Traducir("popupDocumento.tituloAlta");

                long? idTipoDocumento = Preferencias.TipoDocumento?.Id ?? Ajustes.IdTipoDocumentoPorDefecto;

                if (idTipoDocumento != null)
                {
                    var servicioTipoDocumento = new Negocio.Servicio.ServicioTipoDocumento();

                    if (this.IdTipoDocumentoDefecto != -1)
                    {
                        var tipoDocumento = await servicioTipoDocumento.ObtenerTipoDocumentoAsync((long)this.IdTipoDocumentoDefecto);

                        if (tipoDocumento != null)
                        {
                            this.TipoDocumento = tipoDocumento;
                        }
                    }
                    else
                    {
                        var tipoDocumento = await servicioTipoDocumento.ObtenerTipoDocumentoAsync((long)idTipoDocumento);

                        if (tipoDocumento != null)
                        {
                            this.TipoDocumento = tipoDocumento;
                        }
                    }
                }

                if (InterfazDocumento?.Nombre != null)
                {
                    this.Nombre = this.InterfazDocumento.Nombre;
                }
            }

            if (OperacionFicha.Modificacion.Equals(Operacion))
            {
                Titulo = Traductor.Traducir("popupDocumento.tituloModificacion");

                CargarInformacionDocumento();
            }

            if (OperacionFicha.Consulta.Equals(Operacion))
            {
                Titulo = Traductor.Traducir("popupDocumento.tituloVisualizacion");

                CargarInformacionDocumento();
            }
        }

        private void CargarInformacionDocumento()
        {
            var documento = InterfazDocumento?.GetDocumento();

            if (documento != null)
            {
                this.Nombre = documento.Nombre;
                this.Descripcion = documento.Descripcion;

                if (documento.IdTipoDocumento != null)
                {
                    TipoDocumento tipoDocumento = new TipoDocumento();
                    tipoDocumento.Id = documento.IdTipoDocumento;
                    tipoDocumento.Nombre = documento.NombreTipoDocumento;
                    tipoDocumento.NombreRecursivo = documento.NombreRecursivoTipoDocumento;
                    this.TipoDocumento = tipoDocumento;
                }
            }
        }

        public IAsyncCommand CommandAbrirSelectorDocumento
        {
            get { return new AsyncCommand(AbrirSelectorDocumento); }
        }

        private async Task AbrirSelectorDocumento()
        {
            if (!CanClick() || UtilidadesPresentacion.PaginaModalEstaEnTop(typeof(PopupDocumentoModeloVista)))
            {
                return;
            }

            try
            {
                DisableClick();

                BasePopup.PushPopup(new ListaSelectorTipoDocumentoVista(TipoDocumentoSeleccionado, false));
            }
            catch (Exception e)
            {
                await TratarExcepcionAsync(e, "Error al abrir ListaSelectorObjetosVista.");
            }
            finally
            {
                EnableClick();
            }
        }

        public IAsyncCommand CommandEliminarDocumento
        {
            get { return new AsyncCommand(EliminarDocumento); }
        }

        private async Task<bool> PreguntaEliminarImagen()
        {
            ConfirmConfig confirmConfig = new ConfirmConfig();
            confirmConfig.SetTitle(Traductor.Traducir("visualizadorImagen.tituloEliminarImagen"));
            confirmConfig.SetMessage(Traductor.Traducir("visualizadorImagen.preguntaEliminarImagen"));
            confirmConfig.SetOkText(Traductor.Traducir("general.aceptar"));
            confirmConfig.SetCancelText(Traductor.Traducir("general.cancelar"));
            return await UserDialogs.Instance.ConfirmAsync(confirmConfig);
        }

        private async Task EliminarDocumento()
        {
            if (await PreguntaEliminarImagen())
            {
                this.EliminarDocumentoAction.Invoke(this.InterfazDocumento, this.Operacion);
                CerrarPopup();
            }
        }

        public ICommand CommandEliminarTipoDocumento
        {
            get { return new Command(EliminarTipoDocumento); }
        }

        private void EliminarTipoDocumento()
        {
            this.TipoDocumento = null;
        }

        public override bool OnBackButtonPressed()
        {
            if (Operacion.Equals(OperacionFicha.Alta))
            {
                return false;
            }

            return base.OnBackButtonPressed();
        }
    }
}
