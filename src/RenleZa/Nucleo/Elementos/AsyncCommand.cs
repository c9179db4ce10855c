/*
 * Wraps an asynchronous delegate as an ICommand, in a parameterless form and a typed form.
 * ExecuteAsync runs the delegate only when CanExecute passes, and it marks the command busy for
 * the whole run so that calls made meanwhile are refused. It then raises CanExecuteChanged whether
 * or not the delegate ran. ICommand.Execute starts ExecuteAsync without awaiting it and hands the
 * task to SafeFireAndForget, which logs any failure under the file and member captured when the
 * command was built.
 */
using RenleZa.Nucleo.Utilidades;
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace RenleZa.Nucleo.Elementos
{
    public class AsyncCommand : IAsyncCommand
    {
        bool _isExecuting;
        readonly Func<Task> _execute;
        readonly Func<bool> _canExecute;

        /// <summary>
        /// The compiler fills these in from the caller at construction. Errors started through
        /// ICommand.Execute are then logged against the code that created the command, not against
        /// this class.
        /// </summary>
        private readonly string? _sourceFilePath;
        private readonly string? _memberName;

        public event EventHandler? CanExecuteChanged;

        public AsyncCommand(Func<Task>? execute, Func<bool>? canExecute = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            _execute = execute;

            _canExecute = canExecute;

            this._sourceFilePath = sourceFilePath;
            this._memberName = memberName;
        }

        /// <summary>
        /// Returns false while a run is in progress. Otherwise, when no predicate was supplied, it
        /// returns true.
        /// </summary>
        public bool CanExecute() => !_isExecuting && (_canExecute?.Invoke() ?? true);

        public async Task ExecuteAsync()
        {
            if (CanExecute())
            {
                try
                {
                    // The flag is set before the await, so a second call during the run sees
                    // CanExecute as false and is skipped. The finally block clears it even if the
                    // delegate throws, and that exception still reaches the awaiting caller.
                    _isExecuting = true;
                    await _execute();
                }
                finally
                {
                    _isExecuting = false;
                }
            }

            // This is raised after every call, including a skipped one, so bound controls query
            // CanExecute again once the busy flag is clear.
            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        bool ICommand.CanExecute(object? parameter) => CanExecute();

        /// <summary>
        /// The returned task is discarded. Passing true makes SafeFireAndForget resume on the
        /// captured context, and the null handler makes it log exceptions instead of passing them
        /// on.
        /// </summary>
        void ICommand.Execute(object? parameter) => _ = ExecuteAsync().SafeFireAndForget(true, null, _sourceFilePath, _memberName);
    }

    public class AsyncCommand<T> : IAsyncCommand<T>
    {
        bool _isExecuting;
        readonly Func<T, Task> _execute;
        readonly Func<T, bool>? _canExecute;

        private readonly string? _sourceFilePath;
        private readonly string? _memberName;

        public event EventHandler? CanExecuteChanged;
        public AsyncCommand(Func<T, Task>? execute, Func<T, bool>? canExecute = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            _execute = execute;

            _canExecute = canExecute;

            this._sourceFilePath = sourceFilePath;
            this._memberName = memberName;
        }


        public bool CanExecute(T parameter) => !_isExecuting && (_canExecute?.Invoke(parameter) ?? true);

        public async Task ExecuteAsync(T parameter)
        {
            if (CanExecute(parameter))
            {
                try
                {
                    _isExecuting = true;
                    await _execute(parameter);
                } finally
                {
                    _isExecuting = false;
                }
            }

            RaiseCanExecuteChanged();
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// A null parameter is accepted only when T can hold null. For a value type such as int,
        /// null makes this false instead of failing the cast.
        /// </summary>
        bool ICommand.CanExecute(object? parameter) => (parameter is not null || default(T) is null) && CanExecute((T)parameter!);

        void ICommand.Execute(object? parameter)
        {
            // This is the same guard as in CanExecute: a null parameter for a non-nullable T is
            // ignored without any error.
            if (parameter is null && default(T) is not null)
                return;
            _ = ExecuteAsync((T)parameter!).SafeFireAndForget(true, null, _sourceFilePath, _memberName);
        }

    }
}
