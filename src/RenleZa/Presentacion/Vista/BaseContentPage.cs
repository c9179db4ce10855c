/*
 * Provides base page classes that create their view model through reflection and pass page
 * lifecycle events on to it. BaseContentPage receives the view-model type at run time, while
 * BaseContentPage<T> fixes it through the generic parameter. Each constructor builds the view
 * model, either parameterless or matched to the given arguments, and stores it as BindingContext.
 * Any failure is logged and rethrown. Later overrides look up a public method of the same name on
 * the view-model type and invoke it on BindingContext.
 */
using System;
using System.Linq;


namespace RenleZa.Presentacion.Vista;

/// <summary>
/// Each override here only calls the base. OnPopped is an empty virtual hook that the derived pages
/// override to reach their view model.
/// </summary>
public abstract class BaseContentPageBase : ContentPage
{
    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
    
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    protected override bool OnBackButtonPressed()
    {
        return base.OnBackButtonPressed();
    }

    public virtual void OnPopped()
    {
    }
}

public abstract class BaseContentPage : BaseContentPageBase
{
    /// <summary>
    /// The view-model type is used twice: to build the view model and to find its lifecycle methods
    /// by name. It therefore needs public OnAppearing, OnDisappearing, OnBackButtonPressed and
    /// OnPopped methods.
    /// </summary>
    private readonly Type TipoModeloVista;

    public BaseContentPage(Type tipoModeloVista) : base()
    {
        TipoModeloVista = tipoModeloVista;

        try
        {
            // If no public parameterless constructor exists, GetConstructor returns null. Invoke
            // then throws, and the catch below logs that exception.
            object modeloVista = TipoModeloVista.GetConstructor(Type.EmptyTypes).Invoke(null);
            BindingContext = modeloVista;
        }
        catch (Exception e)
        {
            Nucleo.Utilidades.Log.e(e.Message, e);
            throw e;
        }
    }
    public BaseContentPage(Type tipoModeloVista, params object[] parametros) : base()
    {
        TipoModeloVista = tipoModeloVista;

        try
        {
            // The constructor is picked by BuscadorConstructor.Buscar from the argument array, and
            // the same array is passed to Invoke.
            object modeloVista = BuscadorConstructor.Buscar(TipoModeloVista, parametros).Invoke(parametros);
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
        // The view model runs after the base handler. Because the method is looked up by name on
        // every call, a missing or overloaded method makes this call fail.
        TipoModeloVista.GetMethod("OnAppearing").Invoke(BindingContext, null);
    }

    protected override void OnDisappearing()
    {
        // The order is the reverse of appearing: the view model goes first, then the base.
        TipoModeloVista.GetMethod("OnDisappearing").Invoke(BindingContext, null);
        base.OnDisappearing();
    }

    protected override bool OnBackButtonPressed()
    {
        // Llama al método "OnBackButtonPressed" del ViewModel
        bool backButtonHandled = (bool)TipoModeloVista.GetMethod("OnBackButtonPressed").Invoke(BindingContext, null);
        // If the view model returns false, the expression is true and the base is skipped. If it
        // returns true, the result comes from the base handler.
        return !backButtonHandled || base.OnBackButtonPressed();
    }

    public override void OnPopped()
    {
        base.OnPopped();
        TipoModeloVista.GetMethod("OnPopped").Invoke(BindingContext, null);
    }
}

public abstract class BaseContentPage<T> : BaseContentPageBase where T : ModeloVista.BaseModeloVista
{
    /// <summary>
    /// If BindingContext is later replaced with something that is not a T, this property yields
    /// null.
    /// </summary>
    public T ModeloVista => BindingContext as T;

    public BaseContentPage() : base()
    {
        try
        {
            var constructor = typeof(T).GetConstructor(Type.EmptyTypes);
            if (constructor == null) {
                throw new Exception("No se ha encontrado el constructor para la clase " + typeof(T));
            }
            T modeloVista = (T)constructor.Invoke(null);
            BindingContext = modeloVista;
        }
        catch (Exception e)
        {
            Nucleo.Utilidades.Log.e(e.Message, e);
            throw e;
        }
    }

    public BaseContentPage(params object[] parametros) : base()
    {
        try
        {
            // These types are used only in the error message. A null argument gives a null entry,
            // which string.Join prints as empty.
            Type[] tiposParametros = parametros.Select(p => p?.GetType()).ToArray();
            var constructor = BuscadorConstructor.Buscar(typeof(T), parametros);
            if (constructor == null)
            {
                // The tripled braces print literal braces around the list of type names.
                throw new Exception($"No se ha encontrado el constructor para la clase {typeof(T)} para los tipos siguientes {{{string.Join(",", tiposParametros.Select(t => t?.FullName))}}}");
            }
            T modeloVista = (T)constructor.Invoke(parametros);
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
        typeof(T).GetMethod("OnDisappearing").Invoke(BindingContext, null);
        base.OnDisappearing();
    }

    protected override bool OnBackButtonPressed()
    {
        // Llama al método "OnBackButtonPressed" del ViewModel
        bool backButtonHandled = (bool)typeof(T).GetMethod("OnBackButtonPressed").Invoke(BindingContext, null);
        return !backButtonHandled || base.OnBackButtonPressed();
    }

    public override void OnPopped()
    {
        base.OnPopped();
        typeof(T).GetMethod("OnPopped").Invoke(BindingContext, null);
    }
}
