/*
 * View model for a popup where the user picks a stop reason from a list of OT substates. The
 * constructor stores a callback and starts loading the substates, with a translated placeholder
 * entry at the top. The OTSubestado property holds the current choice. The stop command passes
 * that choice to the callback and closes the popup. The close and cancel commands only close it.
 */
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Persistencia.BaseDatos.ot2;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    public class PopupMotivoParadaModeloVista : BaseModeloVista
    {
        #region INFORMAR MOTIVO PARADA
        /// <summary>
        /// Supplied by the caller; it receives the selected substate, which may be null, when the
        /// stop command runs.
        /// </summary>
        private readonly Action<OTSubestado> InformarMotivoParada;
        #endregion

        #region BINDINGS

        private string _Titulo = Traductor.Traducir("popupMotivoParada.titulo");
        public string Titulo
        {
            get => _Titulo;
            set => SetValue(ref _Titulo, value);
        }

        private ObservableCollection<OTSubestado> _ListaOtSubestados;
        public ObservableCollection<OTSubestado> ListaOtSubestados
        {
            get => _ListaOtSubestados;
            set => SetValue(ref _ListaOtSubestados, value);
        }

        private OTSubestado _OTSubestado;
        public OTSubestado OTSubestado
        {
            get => _OTSubestado;
            // Selecting the placeholder (Id null) stores null, so callers never see it; a null
            // value also stays null, since the check falls through to false.
            set => SetValue(ref _OTSubestado, !value?.Id.HasValue ?? false ? null : value);
        }
        #endregion


        #region CONSTRUCTOR
        public PopupMotivoParadaModeloVista(Action<OTSubestado> informarMotivoParada)
        {
            InformarMotivoParada = informarMotivoParada;
            // Not awaited, so the constructor returns before loading finishes and
            // ListaOtSubestados is null until then.
            LoadDataAsync();
        }

        #endregion

        #region COMANDOS
        /// <summary>
        /// Each access to these properties creates a new Command instance.
        /// </summary>
        public ICommand CommandPararOT => new Command(PararOT);
        public ICommand CommandCerrarPopup => new Command(CerrarPopup);
        public ICommand CommandCancelar => new Command(CerrarPopup);

        #endregion

        #region LoadDataAsync
        public override async Task LoadDataAsync()
        {
            await CargarValoresListaOtSubestados();
        }
        #endregion


        #region CargarValoresElementosPaginas


        private async Task CargarValoresListaOtSubestados()
        {
            //Obtenemos la lista de ot subestados
            BaseDatosOtSubestado BaseDatosOtSubestado = new();
            var ListaOTSubestado = await BaseDatosOtSubestado.ObtenerTodoAsync();
            // On a null or empty result the list is never assigned and stays null, placeholder
            // included.
            if (ListaOTSubestado != null && ListaOTSubestado.Count > 0)
            {
                //Creamos la primera opción
                List<OTSubestado> ListaOpciones =
                [
                    new()
                    {
                        Id = null,
                        Nombre = Traductor.Traducir("listaSelectorObjetos.titulo"),
                    }
                ];
                ListaOpciones.AddRange(ListaOTSubestado);
                // Nullable Ids compare with null first, so the placeholder sorts to the top.
                ListaOtSubestados = new(ListaOpciones.OrderBy(otSubestado => otSubestado.Id));
            }
        }
        #endregion

        #region CerrarPopup
        private void CerrarPopup()
        {
            // Proceeds only if DisableClick returns true; EnableClick in the finally block
            // re-enables clicks even when closing throws.
            if (DisableClick())
            {
                try
                {
                    BasePopup.PopPopup();
                }
                catch (Exception excepcion)
                {
                    TratarExcepcion(excepcion, "Error al cerrar el Popup.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }
        #endregion

        #region PararOT

        private void PararOT()
        {
            if (DisableClick())
            {
                try
                {
                    // The popup closes only after the callback returns; if the callback throws,
                    // the popup stays open and the exception goes to TratarExcepcion.
                    InformarMotivoParada(OTSubestado);
                    BasePopup.PopPopup();
                }
                catch (Exception excepcion)
                {
                    TratarExcepcion(excepcion, "Error al cerrar el Popup.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }
        #endregion
    }
}
