/*
 * Lets the user pick a ClasificacionesMisOTS value in a popup. It loads the current value from the
 * injected Interfaz, and a command changes the selection. On apply, it writes the value to Ajustes
 * and then back to the Interfaz before closing. Each command body runs only when DisableClick
 * returns true, and EnableClick is restored in a finally block.
 */
using RenleZa.Nucleo;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Recursos.Diccionario;
using RenleZa.Presentacion.Vista.Elemento;
using System.Windows.Input;

namespace RenleZa.Presentacion.ModeloVista.ot2;

public class PopupClasificacionModeloVista : BaseModeloVista
{
    private readonly Interfaz<ClasificacionesMisOTS> Clasificacion;
    private ClasificacionesMisOTS? _SeleccionClasificacion;
    public ClasificacionesMisOTS? SeleccionClasificacion
    {
        get => _SeleccionClasificacion;
        // Null is ignored, so once a value is loaded the selection can change to another value but
        // is never cleared.
        set
        {
            if (value is ClasificacionesMisOTS valor)
                SetValue(ref _SeleccionClasificacion, valor);
        }
    }
    public ICommand CommandAplicar => new Command(Aplicar);
    public ICommand CommandSeleccionarClasificacion => new Command(SeleccionarClasificacion);
    public ICommand CommandCerrarPopup => new Command(CerrarPopup);

    public PopupClasificacionModeloVista(Interfaz<ClasificacionesMisOTS> clasificacion)
    {
        Clasificacion = clasificacion;
        // Not awaited, so the constructor returns before the selection is loaded; loading happens
        // only after base.LoadDataAsync completes.
        LoadDataAsync();
    }

    public override async Task LoadDataAsync()
    {
        await base.LoadDataAsync();
        CargarClasificacion();
    }

    void Aplicar()
    {
        if (DisableClick())
        {
            try
            {
                // The setting is saved first, so if Set then throws, Ajustes already holds the new
                // value while the popup stays open and a toast is shown.
                GuardarClasificacion();
                AplicarClasificacion();
                BasePopup.PopPopup();
            }
            catch (Exception ex)
            {
                Log.e($"Error al aplicar {nameof(PopupClasificacionModeloVista)}.", ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    void CerrarPopup()
    {
        if (DisableClick())
        {

            try
            {
                BasePopup.PopPopup();
            }
            catch (Exception ex)
            {
                Log.e($"Error al cerrar el Popup.", ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    void CargarClasificacion()
    {
        SeleccionClasificacion = Clasificacion.Get();
    }

    void GuardarClasificacion()
    {
        // If no value was ever loaded, .Value throws InvalidOperationException, which Aplicar
        // catches and reports.
        Ajustes.ClasificacionMisOTs = SeleccionClasificacion!.Value;
    }

    void AplicarClasificacion()
    {
        Clasificacion.Set(SeleccionClasificacion!.Value);
    }

    void SeleccionarClasificacion(object clasificacion)
    {
        // An argument of any other type, or null, leaves the selection unchanged.
        if (clasificacion is ClasificacionesMisOTS)
        {
            SeleccionClasificacion = (ClasificacionesMisOTS)clasificacion;
        }
    }
}
