/*
 * Supplies the shared plumbing for view models: property-change notification, one click gate, a
 * per-method busy set, page lifecycle hooks and central exception handling. The first OnAppearing
 * runs OnStart and starts LoadDataAsync without awaiting it; later calls run OnResume. OnPopped
 * marks the model as popped and cancels VistaCancellationTokenSource. After that,
 * TratarExcepcionAsync still logs but shows no dialog or toast. Failures of the background load go
 * to LoadDataAsyncException, while derived classes send caught exceptions through
 * TratarExcepcionAsync or its non-awaiting wrapper TratarExcepcion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using RenleZa.Negocio.Servicio;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Persistencia;
using RenleZa.Recursos.Diccionario;
using RenleZa.ServicioWeb;
using RenleZa.Presentacion.Vista;

namespace RenleZa.Presentacion.ModeloVista;

public abstract class BaseModeloVista : INotifyPropertyChanged
{
    /// <summary>
    /// Work started by the page can watch this token. OnPopped cancels it.
    /// </summary>
    public CancellationToken VistaCancellationToken => VistaCancellationTokenSource.Token;

    public CancellationTokenSource VistaCancellationTokenSource = new CancellationTokenSource();

    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Assigns and raises PropertyChanged only when the default equality comparer sees a different
    /// value, so setting the same value twice notifies once. The property name comes from the
    /// calling setter.
    /// </summary>
    public void SetValue<T>(ref T backingField, T value,
        [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<T>.Default.Equals(backingField, value))
            return;

        backingField = value;
        OnPropertyChanged(propertyName);
    }

    private bool _CanClick = true;
    private readonly object _SyncLock = new object();
    private readonly HashSet<string> _Semaforo = new HashSet<string>();
    public bool _FirstTimeAppearing = true;
    private bool _IsPopped = false;

    public bool CanClick()
    {
        return _CanClick;
    }

    /// <summary>
    /// Returns true only to the caller that flips the flag from true to false. The lock makes the
    /// check and the write a single step, so two racing callers cannot both get true.
    /// </summary>
    public bool DisableClick()
    {
        lock (_SyncLock)
        {
            if (!CanClick())
                return false;

            _CanClick = false;
        }

        return true;
    }

    public void EnableClick()
    {
        lock (_SyncLock) _CanClick = true;
    }

    /// <summary>
    /// The key is the method name read from stack frame 1, the direct caller. MetodoOcupado,
    /// BloquearMetodo and LiberarMetodo must therefore be called from the guarded method itself;
    /// calling them through a helper would key the set on the helper's name.
    /// </summary>
    public bool MetodoOcupado()
    {
        string metodo = UtilidadesGenerales.ObtenerMetodo(new StackTrace().GetFrame(1).GetMethod());

        return _Semaforo.Contains(metodo);
    }

    public bool BloquearMetodo()
    {
        string metodo = UtilidadesGenerales.ObtenerMetodo(new StackTrace().GetFrame(1).GetMethod());

        // Returns false when the caller's name is already in the set, so a method can tell it is
        // already running. LiberarMetodo returns false when the name was not present.
        return _Semaforo.Add(metodo);
    }

    public bool LiberarMetodo()
    {
        string metodo = UtilidadesGenerales.ObtenerMetodo(new StackTrace().GetFrame(1).GetMethod());

        return _Semaforo.Remove(metodo);
    }

    public void OnAppearing()
    {
        if (_FirstTimeAppearing)
        {
            _FirstTimeAppearing = false;
            OnStart();
            // OnAppearing returns before loading finishes. Exceptions from LoadDataAsync reach
            // LoadDataAsyncException, not this caller.
            LoadDataAsync().SafeFireAndForget(false, LoadDataAsyncException);
        }
        else
        {
            OnResume();
        }
    }

    /// <summary>
    /// Cancellation is logged as information, and ElneTia is logged with its recorded source file
    /// and member. Every case, cancellation included, ends with the generic translated toast.
    /// </summary>
    private void LoadDataAsyncException(Exception e)
    {
        switch (e)
        {
            case OperationCanceledException _:
                Log.i("Tarea cancelada.");
                break;
            case ElneTia exception:
                Log.e("Error al cargar datos de forma asíncrona.", exception, exception.SourceFilePath,
                    exception.MemberName);
                break;
            default:
                Log.e("Error al cargar datos de forma asíncrona.", e);
                break;
        }

        UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
    }

    public virtual void OnStart()
    {
    }

    public virtual void OnResume()
    {
    }

    public virtual void OnDisappearing()
    {
    }

    /// <summary>
    /// Returns true by default. CambiarPasswordModeloVista returns false while its change is
    /// mandatory.
    /// </summary>
    public virtual bool OnBackButtonPressed()
    {
        return true;
    }

    public virtual void OnPopped()
    {
        _IsPopped = true;

        if (VistaCancellationTokenSource != null)
            VistaCancellationTokenSource.Cancel();
    }

    public virtual async Task LoadDataAsync()
    {
    }

    /// <summary>
    /// The innermost exception is logged, but the user sees the outer message. When no mensaje is
    /// given, a ElneTia supplies its own message, and any other exception gets the
    /// generic translated text.
    /// </summary>
    public async Task TratarExcepcionAsync(Exception e, string mensajeLog, string mensaje = null,
        string titulo = null,
        [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
    {
        ServicioRegistroLog ServicioRegistroLog = new ServicioRegistroLog();
        Exception innerException = e;

        while (innerException.InnerException != null)
        {
            innerException = innerException.InnerException;
        }

        if (string.IsNullOrEmpty(mensaje) && e is ElneTia)
            mensaje = e.Message;

        if (string.IsNullOrEmpty(mensaje))
            mensaje = Traductor.Traducir("general.errorInterno");

        // C# takes the first matching case, so the guarded outdated-version WebServiceException
        // case must stay above the general WebServiceException case.
        switch (e)
        {
            case ServerException serverException:
                mensajeLog = mensajeLog ?? "Ha ocurrido un error en el servidor.";
                Log.e(mensajeLog, innerException, serverException.SourceFilePath, serverException.MemberName);
                if (!_IsPopped)
                    await UtilidadesDialogos.AlertaAsync(mensaje, titulo);
                break;
            // An outdated client version pushes a blocking modal page whose action opens the store
            // through AcercaDeModeloVista.OpenAppInStore. This case is not written with Log.e,
            // ignores _IsPopped and leaves mensajeLog as passed, possibly null, for
            // GuardarRegistroLog.
            case WebServiceException wsException
                when ConstantesServicioWeb.CODIGO_WS_ERROR_VERSION_DESACTUALIZADA.Equals(wsException.Codigo):
                await Application.Current.MainPage.Navigation.PushModalAsync(new PaginaErrorBloqueanteVista(
                    Traductor.Traducir("general.tituloActualizacionNecesaria"),
                    Traductor.Traducir("general.mensajeActualizacionNecesaria"), "icono_mvl_update",
                    () => AcercaDeModeloVista.OpenAppInStore(),
                    Traductor.Traducir("general.actualizar")));
                break;
            case WebServiceException wsException:
                mensajeLog = mensajeLog ?? "Ha ocurrido un error en la llamada.";
                Log.e(mensajeLog, innerException, wsException.SourceFilePath, wsException.MemberName);
                if (!_IsPopped)
                    await UtilidadesDialogos.AlertaAsync(mensaje, titulo);
                break;
            case PersistenciaException pException:
                mensajeLog = mensajeLog ?? "Ha ocurrido un error en la base de datos.";
                Log.e(mensajeLog, innerException, pException.SourceFilePath, pException.MemberName);
                // Without a titulo the message appears as a toast; with one it appears as an
                // awaited alert.
                if (!_IsPopped)
                {
                    if (string.IsNullOrEmpty(titulo))
                        UtilidadesDialogos.Toast(mensaje);
                    else
                        await UtilidadesDialogos.AlertaAsync(mensaje, titulo);
                }

                break;
            case ElneTia fException:
                mensajeLog = mensajeLog ?? "Ha ocurrido un error tipado en la aplicación.";
                Log.e(mensajeLog, innerException, fException.SourceFilePath, fException.MemberName);
                if (!_IsPopped)
                {
                    if (string.IsNullOrEmpty(titulo))
                        UtilidadesDialogos.Toast(mensaje);
                    else
                        await UtilidadesDialogos.AlertaAsync(mensaje, titulo);
                }

                break;
            // While the model is still shown, the cancellation is rethrown to the caller and the
            // GuardarRegistroLog call below is skipped. After OnPopped it is swallowed and
            // recorded.
            case OperationCanceledException operationCanceledException:
                Log.e("La tarea ha sido cancelada.");
                if (!_IsPopped)
                    throw operationCanceledException;
                break;
            default:
                mensajeLog = mensajeLog ?? "Ha ocurrido un error interno.";
                Log.e(mensajeLog, innerException, sourceFilePath, memberName);
                if (!_IsPopped)
                {
                    if (string.IsNullOrEmpty(titulo))
                        UtilidadesDialogos.Toast(mensaje);
                    else
                        await UtilidadesDialogos.AlertaAsync(mensaje, titulo);
                }

                break;
        }

        // Each path that does not throw records the log text with the outer exception's message
        // and stack trace, not those of the innermost exception.
        await ServicioRegistroLog.GuardarRegistroLog(mensajeLog, e.Message, e.StackTrace);
    }

    public void TratarExcepcion(Exception e, string mensajeLog, string mensaje = null, string titulo = null,
        [CallerFilePath] string sourceFilePath = "", [CallerMemberName] string memberName = "")
    {
        // Returns at once without waiting for the dialogs or the log record. Errors raised inside
        // the handling are not passed back to the caller.
        TratarExcepcionAsync(e, mensajeLog, mensaje, titulo, sourceFilePath, memberName).SafeFireAndForget(false);
    }
}
