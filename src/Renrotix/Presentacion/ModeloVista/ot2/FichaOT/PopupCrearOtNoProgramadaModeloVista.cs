using System.Windows.Input;
using Controls.UserDialogs.Maui;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;

#if ANDROID
using Android.Speech;
using Microsoft.Maui.Controls.Compatibility;
#endif

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    public class PopupCrearOtNoProgramadaModeloVista : BaseModeloVista
    {
        private long? IdOT;

        private string _Titulo = Traductor.Traducir("popupCrearOtNoProgramada.titulo");
        public string Titulo
        {
            get { return _Titulo; }
            set { SetValue(ref _Titulo, value); }
        }

        private string _Asunto;
        public string Asunto
        {
            get { return _Asunto; }
            set { SetValue(ref _Asunto, value); }
        }

        private string _Observaciones;
        public string Observaciones
        {
            get { return _Observaciones; }
            set { SetValue(ref _Observaciones, value); }
        }

        public int MaximoCaracteresAsunto { get; set; } = 2000;

        public int MaximoCaracteresObservaciones { get; set; } = 2000;

        public PopupCrearOtNoProgramadaModeloVista(long? idOT, string asunto)
        {
            this.IdOT = idOT;

            // Obtener el literal con el asunto de la OT original
            if (!string.IsNullOrWhiteSpace(asunto))
            {
                this.Asunto = Traductor.Traducir("popupCrearOTCorrectiva.asuntoPorDefecto", idOT.ToString(), asunto);

                // El literal no puede ser más largo que lo permitido.
                if (this.Asunto.Length > MaximoCaracteresAsunto)
                {
                    this.Asunto = this.Asunto.Substring(0, MaximoCaracteresAsunto);
                }
            }

            LoadDataAsync();
        }

        public ICommand CommandCerrarPopup
        {
            get { return new Command(CerrarPopup); }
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
                TratarExcepcion(e, "Error al cerrar el Popup.");
            }
            finally
            {
                EnableClick();
            }
        }

        public ICommand CommandCancelar
        {
            get { return new Command(CerrarPopup); }
        }

        public IAsyncCommand CommandCrearOT
        {
            get { return new AsyncCommand(CrearOTCorrectiva); }
        }

        private async Task<long?> CrearOTCorrectiva()
        {
            var servicio = new Negocio.Servicio.ot2.ServicioOT();
            long? idOT = null;

            if (!DisableClick())
            {
                return idOT;
            }

            var dialog = UserDialogs.Instance.Loading(Traductor.Traducir("popupTarea.creandoOTCorrectiva"));

            try
            {
                idOT = await servicio.CrearOTCorrectiva(IdOT, Asunto, Observaciones);

                if (idOT != null)
                {
                    await BasePopup.PopPopup();

                    await UtilidadesDialogos.AlertaAsync(Traductor.Traducir("popupCrearOTCorrectiva.orCorrectivaCreada", idOT.ToString()));
                }
            }
            catch (Exception e)
            {
                TratarExcepcion(e, "Error al cerrar el Popup.");
            }
            finally
            {
                dialog.Dispose();
                EnableClick();
            }

            return idOT;
        }
    }
}
