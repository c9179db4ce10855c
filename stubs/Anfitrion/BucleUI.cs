// Stands in for the Android host: the app's single UI thread (the main looper) and MAUI's dispatcher on it.
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Dispatching;

namespace Anfitrion;

/// <summary>The one UI thread: runs posted work in order; also the SynchronizationContext and IDispatcher of the app.</summary>
public sealed class BucleUI : SynchronizationContext, IDispatcher, IDispatcherProvider, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    readonly BlockingCollection<(SendOrPostCallback accion, object estado)> cola = new();
    readonly Thread hilo;
    int pendientes;     // posted and not yet finished (delayed work counts from the moment it is scheduled)
    int operaciones;    // async void methods still running
    int peticiones;     // HTTP requests in flight

    /// <summary>Receives what an unhandled exception of posted work would have crashed.</summary>
    public Action<Exception> AlFallar { get; set; } = e => Console.Error.WriteLine($"[excepción] {e}");

    public BucleUI()
    {
        hilo = new Thread(Bucle) { IsBackground = true, Name = "UI" };
        hilo.Start();
        DiagnosticListener.AllListeners.Subscribe(this);
    }

    public bool EsHiloUI => Thread.CurrentThread == hilo;

    void Bucle()
    {
        SetSynchronizationContext(this);
        foreach (var (accion, estado) in cola.GetConsumingEnumerable())
        {
            try { accion(estado); }
            catch (Exception e) { AlFallar?.Invoke(e); }
            finally { Interlocked.Decrement(ref pendientes); }
        }
    }

    public override void Post(SendOrPostCallback d, object state)
    {
        Interlocked.Increment(ref pendientes);
        cola.Add((d, state));
    }

    public override void Send(SendOrPostCallback d, object state) => Invocar(() => { d(state); return 0; });

    public override SynchronizationContext CreateCopy() => this;
    public override void OperationStarted() => Interlocked.Increment(ref operaciones);
    public override void OperationCompleted() => Interlocked.Decrement(ref operaciones);

    /// <summary>Runs the function on the UI thread and returns its result (inline when already there).</summary>
    /// <exception cref="TimeoutException">The UI thread stayed busy longer than the limit.</exception>
    public T Invocar<T>(Func<T> funcion, TimeSpan? limite = null)
    {
        if (EsHiloUI)
            return funcion();
        T resultado = default;
        Exception error = null;
        var hecho = new ManualResetEventSlim();
        Post(_ =>
        {
            try { resultado = funcion(); }
            catch (Exception e) { error = e; }
            finally { hecho.Set(); }
        }, null);
        if (!hecho.Wait(limite ?? Timeout.InfiniteTimeSpan))
            throw new TimeoutException("La aplicación no responde: su hilo de interfaz sigue ocupado.");
        if (error != null)
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        return resultado;
    }

    public void Invocar(Action accion) => Invocar(() => { accion(); return 0; });

    /// <summary>
    /// Waits until the app has settled: nothing queued, no async void method and no HTTP request still running
    /// (unless something waits for the user), no thread pool work, for a short quiet spell. False when the maximum passed first.
    /// </summary>
    public bool Esperar(TimeSpan maximo, Func<bool> esperaAlUsuario)
    {
        if (EsHiloUI)
            throw new InvalidOperationException("Esperar no puede llamarse desde el hilo de la interfaz.");
        var reloj = Stopwatch.StartNew();
        int quietos = 0;
        long hechos = -1;
        while (reloj.Elapsed < maximo)
        {
            // Work on the thread pool (continuations that do not come back to this thread) counts too.
            bool quieto = Volatile.Read(ref pendientes) == 0 && ThreadPool.PendingWorkItemCount == 0 && hechos == ThreadPool.CompletedWorkItemCount
                && ((Volatile.Read(ref operaciones) <= 0 && Volatile.Read(ref peticiones) <= 0) || Invocar(esperaAlUsuario));
            hechos = ThreadPool.CompletedWorkItemCount;
            quietos = quieto ? quietos + 1 : 0;
            if (quietos >= 4)
                return true;
            Thread.Sleep(20);
        }
        return false;
    }

    // IDispatcher / IDispatcherProvider: every thread dispatches to this one UI thread.
    public IDispatcher GetForCurrentThread() => this;
    public bool IsDispatchRequired => !EsHiloUI;
    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref pendientes);
        Task.Delay(delay).ContinueWith(_ =>
        {
            Post(_ => action(), null);
            Interlocked.Decrement(ref pendientes);
        });
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Temporizador(this);

    sealed class Temporizador(BucleUI bucle) : IDispatcherTimer
    {
        Timer timer;
        public TimeSpan Interval { get; set; } = TimeSpan.FromMilliseconds(100);
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ => bucle.Dispatch(() =>
            {
                if (timer == null)
                    return;
                if (!IsRepeating)
                    Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    // HTTP requests in flight, counted from HttpClient's own diagnostic events.
    void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(this, nombre => nombre.StartsWith("System.Net.Http.HttpRequestOut"));
    }

    void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> evento)
    {
        if (evento.Key == "System.Net.Http.HttpRequestOut.Start")
            Interlocked.Increment(ref peticiones);
        else if (evento.Key == "System.Net.Http.HttpRequestOut.Stop")
            Interlocked.Decrement(ref peticiones);
    }

    void IObserver<DiagnosticListener>.OnCompleted() { }
    void IObserver<DiagnosticListener>.OnError(Exception error) { }
    void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
    void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
}
