/*
 * Provides the tabbed-page counterpart of BaseContentPage<T>. The constructor builds T through
 * reflection and sets it as BindingContext, logging and rethrowing any failure. Appearing,
 * disappearing and back-button events are then passed to same-named public methods on T. There is
 * no OnPopped forwarding here.
 */
using System;
using System.Linq;

namespace RenleZa.Presentacion.Vista;

public abstract class BaseTabbedPage : TabbedPage
{
    protected BaseTabbedPage() : base()
    {
    }
}

public abstract class BaseTabbedPage<T> : BaseTabbedPage where T : ModeloVista.BaseModeloVista
{
    public BaseTabbedPage() : base()
    {
        try
        {
            T modeloVista = (T)typeof(T).GetConstructor(Type.EmptyTypes).Invoke(null);
            BindingContext = modeloVista;
        }
        catch (Exception e)
        {
            Nucleo.Utilidades.Log.e(e.Message, e);
            throw e;
        }
    }
    public BaseTabbedPage(params object[] parametros) : base()
    {
        try
        {
            Type[] tiposParametros = parametros.Select(p => p?.GetType()).ToArray(); // Obtiene los tipos de los parámetros
            // The constructor must match the arguments' exact runtime types. If none matches, the
            // failure is logged and rethrown by the catch below.
            T modeloVista = (T)typeof(T).GetConstructor(tiposParametros).Invoke(parametros);
            BindingContext = modeloVista;
        }
        catch (Exception e)
        {
            Nucleo.Utilidades.Log.e(e.Message, e);
            throw e;
        }
    }
    
    protected override void OnAppearing()
    {
        base.OnAppearing();
        typeof(T).GetMethod("OnAppearing").Invoke(BindingContext, null);
    }

    protected override void OnDisappearing()
    {
        // The view model is told first, then the base handler runs, the reverse of OnAppearing.
        typeof(T).GetMethod("OnDisappearing").Invoke(BindingContext, null);
        base.OnDisappearing();
    }

    protected override bool OnBackButtonPressed()
    {
        // Llama al método "OnBackButtonPressed" del ViewModel
        bool backButtonHandled = (bool)typeof(T).GetMethod("OnBackButtonPressed").Invoke(BindingContext, null);
        // If the view model returns false, the press counts as handled without calling the base.
        // If it returns true, the base decides.
        return !backButtonHandled || base.OnBackButtonPressed();
    }
}
