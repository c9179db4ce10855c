/*
 * Parameterless command contract with awaitable execution and its own availability check.
 */
using System.Windows.Input;

namespace Renrotix.Nucleo.Elementos;

public interface IAsyncCommand : ICommand
{
    Task ExecuteAsync();
    public bool CanExecute();
}
