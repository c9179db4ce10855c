/*
 * Helpers for running a task without awaiting its result, and for checking cancellation before a
 * task is handed on.
 */
using Renrotix.Nucleo.Elementos;
using System.Runtime.CompilerServices;

namespace Renrotix.Nucleo.Elementos
{
    public static class TaskExtensions
    {
        public static async Task SafeFireAndForget(this Task task, bool returnToCallingContext, Action<Exception>? onException = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
        {
            try
            {
                // returnToCallingContext decides whether the continuation resumes on the captured
                // context. A cancelled task also lands in the catch below.
                await task.ConfigureAwait(returnToCallingContext);
            }
            catch (Exception e)
            {
                // With no handler, the exception is logged with the caller's file and member. With
                // a handler, only the handler sees it.
                if (onException == null)
                    // handle exception
                    Nucleo.Utilidades.Log.e("Ha ocurrido un error en la tarea asíncrona.", e, sourceFilePath, memberName);
                else
                    onException(e);
            }
        }


        public static Task CheckFire(this Task task, CancellationToken cancellationToken)
        {
            // Throws before returning if cancellation was already requested. The task itself is
            // not cancelled.
            cancellationToken.ThrowIfCancellationRequested();
            return task;
        }
        public static Task<T> CheckFire<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return task;
        }
    }

}
