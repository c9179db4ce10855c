/*
 * Dialog contract taking a title, a message and three button captions, with an awaited string
 * result.
 */
namespace Renrotix.Nucleo.Implementaciones;

public interface IAlertaDialog
{

    Task<string> Display(string titulo, string mensaje, string textoSi, string textoNo, string textoCancelar);

}
