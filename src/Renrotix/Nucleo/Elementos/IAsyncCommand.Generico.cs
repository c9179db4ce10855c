/*
 * Command contract that adds awaitable execution and a typed availability check.
 */
using System.Windows.Input;

namespace Renrotix.Nucleo.Elementos;

public interface IAsyncCommand<T>: ICommand
{
    Task ExecuteAsync(T parameter);
    bool CanExecute(T parameter);
}
