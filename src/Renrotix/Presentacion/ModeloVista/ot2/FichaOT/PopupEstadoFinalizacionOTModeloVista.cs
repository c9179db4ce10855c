using RenleZa.Nucleo.Elementos;
using RenleZa.Negocio.Servicio.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;

#if ANDROID
using Android.Speech;
using Microsoft.Maui.Controls.Compatibility;
#endif

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    public class PopupEstadoFinalizacionOTModeloVista : BaseModeloVista
    {
        private Interfaz<EstadoFinalizacionOT> iEstadoFinalizacionOT;
        private Interfaz<String> iObservacionesTraza;
        private bool EstadoFinalizacionObligatorio;
        private bool MotivoObligatorio;

        private string _Titulo = Traductor.Traducir("popupEstadoFinalizacion.titulo");
        public string Titulo
        {
            get { return _Titulo; }
            set { SetValue(ref _Titulo, value); }
        }
        
        private EstadoFinalizacionOT _EstadoFinalizacionOT;
        public EstadoFinalizacionOT EstadoFinalizacionOT
        {
            get { return _EstadoFinalizacionOT; }
            set { SetValue(ref _EstadoFinalizacionOT, value); }
        }

        private List<EstadoFinalizacionOT> _ListaEstadosFinalizacionOT;
        public List<EstadoFinalizacionOT> ListaEstadosFinalizacionOT
        {
            get { return _ListaEstadosFinalizacionOT; }
            set { SetValue(ref _ListaEstadosFinalizacionOT, value); }
        }

        private string _ObservacionesTraza;
        public string ObservacionesTraza
        {
            get { return _ObservacionesTraza; }
            set { SetValue(ref _ObservacionesTraza, value); }
        }


        public PopupEstadoFinalizacionOTModeloVista(Interfaz<EstadoFinalizacionOT> iEstadoFinalizacionOT, Interfaz<String> iObservacionesTraza, bool estadoFinalizacionObligatorio, bool motivoObligatorio)
        {
            this.iEstadoFinalizacionOT = iEstadoFinalizacionOT;
            this.iObservacionesTraza = iObservacionesTraza;
            this.EstadoFinalizacionObligatorio = estadoFinalizacionObligatorio;
            this.MotivoObligatorio = motivoObligatorio;

            LoadDataAsync();
        }

        public IAsyncCommand CommandAceptar
        {
            get { return new AsyncCommand(Aceptar); }
        }

        private async Task Aceptar()
        {
            if (!DisableClick())
            {
                return;
            }

            try
            {
                if (EstadoFinalizacionObligatorio && EstadoFinalizacionOT == null)
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios(this); ;
                    return;
                }

                if (MotivoObligatorio && String.IsNullOrWhiteSpace(ObservacionesTraza))
                {
                    UtilidadesPresentacion.NotificarCamposObligatorios(this); ;
                    return;
                }

                iEstadoFinalizacionOT.Set(EstadoFinalizacionOT);
                iObservacionesTraza.Set(ObservacionesTraza);

                BasePopup.PopPopup();
            }
            catch (Exception e)
            {
                await TratarExcepcionAsync(e, "Error al cerrar el Popup.");
            }
            finally
            {
                EnableClick();
            }
        }
        public override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
