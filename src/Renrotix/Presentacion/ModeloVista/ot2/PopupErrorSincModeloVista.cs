/*
 * Holds a message passed to the constructor for display in a popup and offers one command that
 * closes it, running the close only when DisableClick returns true.
 */
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using System.Windows.Input;
using RenleZa.Recursos.Diccionario;

namespace RenleZa.Presentacion.ModeloVista.ot2;

public class PopupErrorSincModeloVista : BaseModeloVista
{
    string _Mensaje;
    public string Mensaje
    {
        get { return _Mensaje; }
        set
        {
            SetValue(ref _Mensaje, value);
        }
    }
    public ICommand CommandCerrarPopup => new Command(CerrarPopup);

    public PopupErrorSincModeloVista(string mensaje)
    {
        Mensaje = mensaje;
        LoadDataAsync();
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
                // Runs even when PopPopup throws, so the close button is not left disabled after a
                // failure.
                EnableClick();
            }
        }
    }
}
