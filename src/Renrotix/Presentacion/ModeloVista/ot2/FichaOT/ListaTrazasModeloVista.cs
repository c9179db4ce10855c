/*
 * Keeps a list of OTTraza items sorted newest first, by FechaMovimiento and then by Id, and a flag
 * the view can bind to for an empty state. The single command opens a PopupTrazaVista for the
 * tapped item. It is guarded so that repeated taps do not stack popups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.ot2.FichaOT;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    public class ListaTrazasModeloVista : BaseModeloVista
    {
        private List<OTTraza> _ListaOTTrazas;

        /// <summary>
        /// Starts true, so a null or empty collection leaves ListaOTTrazas null and the flag true;
        /// only the constructor turns it false.
        /// </summary>
        private bool _ListaTrazasVacia = true;
        public bool ListaTrazasVacia
        {
            get
            {
                return _ListaTrazasVacia;
            }

            set
            {
                SetValue(ref _ListaTrazasVacia, value);
            }
        }
        public List<OTTraza> ListaOTTrazas
        {
            get
            {
                return _ListaOTTrazas;
            }

            set
            {
                SetValue(ref _ListaOTTrazas, value);
            }
        }

        public ListaTrazasModeloVista(ObservableCollection<OTTraza> listaOTTrazas)
        {

            if (listaOTTrazas != null && listaOTTrazas.Count > 0)
            {
                // ToList builds a separate sorted List, so later changes to the passed collection
                // do not show here. Ties on FechaMovimiento fall back to Id: Ids 5 and 8 on the
                // same date give 8 first.
                ListaOTTrazas = listaOTTrazas.OrderByDescending(otTraza => otTraza.FechaMovimiento).ThenByDescending(otTraza => otTraza.Id).ToList();
                ListaTrazasVacia = false;
            }
        }

        #region Comandos

        public ICommand CommandSeleccionarTraza
        {
            get
            {
                return new Command<OTTraza>(AbrirPopupTraza);
            }
        }

        private void AbrirPopupTraza(OTTraza otTraza)
        {
            // Skips the tap while clicks are disabled or a trace popup is already on top; the
            // finally re-enables clicks even if pushing the popup throws.
            if (CanClick() && !UtilidadesPresentacion.PaginaEstaEnTop(typeof(PopupTrazaVista)))
            {
                try
                {
                    DisableClick();
                    BasePopup.PushPopup(new PopupTrazaVista(otTraza));
                }

                catch (Exception exception)
                {
                    TratarExcepcion(exception, "Error al abrir FichaOTVista.");
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        #endregion Comandos
    }
}
