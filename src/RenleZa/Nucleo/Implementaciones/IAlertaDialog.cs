/*
 * Shows a dialog with yes, no and cancel texts and returns the choice as a string.
 */
using System.Threading.Tasks;

namespace RenleZa.Nucleo.Implementaciones
{
    public interface IAlertaDialog
    {
        Task<string> Display(string titulo, string mensaje, string textoSi, string textoNo, string textoCancelar);
    }
}
