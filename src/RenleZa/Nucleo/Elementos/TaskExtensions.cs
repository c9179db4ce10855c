using RenleZa.Nucleo.Utilidades;
using System.Runtime.CompilerServices;

namespace RenleZa.Nucleo.Elementos;

public static class TaskExtensions
{
    //https://stackoverflow.com/a/22864616
    /// <summary>
    /// Esta extensión se debería de poner en todas las tareas en las que NO haya un await.
    /// Captura la excepción para que no pete la aplicación y sea silencioso pero al menos
    /// muestra un debug.
    /// </summary>
    /// <param name="task"></param>
    /// <param name="returnToCallingContext"></param>
    /// <returns></returns>
    public static async Task SafeFireAndForget(this Task task, bool returnToCallingContext, Action<Exception>? onException = null, [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
    {
        try
        {
            // True resumes on the captured context, such as the UI thread. False lets the rest run
            // on any thread.
            await task.ConfigureAwait(returnToCallingContext);
        }
        catch (Exception ex) when (onException == null)
        {
            // With no handler, the failure is only logged and never reaches the caller.
            Log.e("Ha ocurrido un error en la tarea asíncrona.", ex, sourceFilePath, memberName);
        }
        catch(Exception ex)
        {
            // A supplied handler replaces the logging completely.
            onException.Invoke(ex);
        }
    }

    /// <summary>
    /// Esta extensión se debería de poner en todas las tareas en las que SÍ haya un await.
    /// No captura la excepción para que en un try Catch se pueda capturar esta
    /// y actuar en consecuente con ella.
    /// </summary>
    /// <param name="task"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public static Task CheckFire(this Task task, CancellationToken cancellationToken)
    {
        // Checks the token once before returning. The task itself keeps running and is not
        // cancelled.
        cancellationToken.ThrowIfCancellationRequested();

        return task;
    }
    public static Task<T> CheckFire<T>(this Task<T> task, CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        return task;
    }
}
