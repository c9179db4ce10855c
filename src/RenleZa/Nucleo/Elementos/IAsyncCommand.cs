/*
 * Commands whose action can be awaited, in a parameterless form and a typed-parameter form, both
 * extending ICommand.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Nucleo.Elementos
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();

        bool CanExecute();
    }

    public interface IAsyncCommand<T> : ICommand
    {
        Task ExecuteAsync(T parameter);

        bool CanExecute(T parameter);
    }
}
