/*
 * Shows one OT trace record in a popup. The constructor stores the record and starts
 * LoadDataAsync, which awaits the base load and then copies the record's fields into the display
 * properties through SetValue. The close command pops the popup, with clicks disabled while it
 * runs; any failure is logged and shown to the user as a translated toast.
 */
using System;
using System.Windows.Input;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.ModeloVista.ot2.FichaOT
{
    public class PopupTrazaModeloVista : BaseModeloVista
    {
        readonly OTTraza OTTraza;
        string _EstadoOT;
        public string EstadoOT
        {
            get => _EstadoOT;
            set => SetValue(ref _EstadoOT, value);
        }

        string _NombreUsuario;
        public string NombreUsuario
        {
            get => _NombreUsuario;
            set => SetValue(ref _NombreUsuario, value);
        }

        DateTime? _FechaMovimiento;
        public DateTime? FechaMovimiento
        {
            get => _FechaMovimiento;
            set => SetValue(ref _FechaMovimiento, value);
        }

        DateTime? _FechaEfecto;
        public DateTime? FechaEfecto
        {
            get => _FechaEfecto;
            set => SetValue(ref _FechaEfecto, value);
        }

        string _TrazaTipo;
        public string TrazaTipo
        {
            get => _TrazaTipo;
            set => SetValue(ref _TrazaTipo, value);
        }

        string _Subtipo;
        public string Subtipo
        {
            get => _Subtipo;
            set => SetValue(ref _Subtipo, value);
        }

        string _Observaciones;
        public string Observaciones
        {
            get => _Observaciones;
            set => SetValue(ref _Observaciones, value);
        }


        /// <summary>
        /// Expression-bodied, so each read of this property creates a new Command instance.
        /// </summary>
        public ICommand CommandCerrarPopup => new Command(CerrarPopup);
        

        public PopupTrazaModeloVista(OTTraza otTraza)
        {
            OTTraza = otTraza;
            // Not awaited, so the constructor can return while loading is still running, and the
            // properties fill in after the base load completes.
            LoadDataAsync();
        }

        public override async System.Threading.Tasks.Task LoadDataAsync()
        {
            await base.LoadDataAsync();

            CargarInformacionTraza();
        }

        private void CerrarPopup()
        {
            // The close only runs when DisableClick returns true, and the finally block re-enables
            // clicks even when popping throws.
            if (DisableClick())
            {
                try
                {
                    BasePopup.PopPopup();
                }
                catch (Exception err)
                {
                    Log.e("Error al cerrar el Popup.", err);
                    UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
                }
                finally
                {
                    EnableClick();
                }
            }
        }

        private void CargarInformacionTraza()
        {
            // Every read is null-conditional, so a null trace leaves the other properties null.
            // Only the state name goes through the translator; the other values are copied
            // unchanged.
            EstadoOT = Traductor.Traducir(OTTraza?.EstadoOT?.TagNombre);
            NombreUsuario = OTTraza?.NombreUsuario;
            FechaMovimiento = OTTraza?.FechaMovimiento;
            FechaEfecto = OTTraza?.FechaEfecto;
            TrazaTipo = OTTraza?.TrazaTipo?.Nombre;
            Subtipo = OTTraza?.Subtipo;
            Observaciones = OTTraza?.Observaciones;
        }
    }
}
