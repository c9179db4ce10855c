/*
 * Builds a tabbed page's view model of type T by reflection, assigns it as BindingContext, and
 * forwards appearing, disappearing and back-button events to the view model's public methods of
 * the same names. Construction failures are logged and rethrown.
 */
using Renrotix.Presentacion.ModeloVista;
using System;
using System.Linq;

namespace Renrotix.Presentacion.Vista
{
    public abstract class BaseTabbedPage : Microsoft.Maui.Controls.TabbedPage
    {
        

        /// <summary>
        /// Nunca invocar directamente, es para el XAML
        /// </summary>
        protected BaseTabbedPage()
        {
        }
    }

    public abstract class BaseTabbedPage<T> : BaseTabbedPage
        where T : BaseModeloVista
    {

        public BaseTabbedPage() : base()
        {
            try
            {
                // T needs a public parameterless constructor. Without one, Invoke is called on
                // null, and the resulting exception is logged and rethrown.
                T modeloVista = (T)typeof(T).GetConstructor(Type.EmptyTypes).Invoke(new object[0]);
                BindingContext = modeloVista;
            }
            catch (Exception e)
            {
                Nucleo.Utilidades.Log.e(e.Message, e);
                throw;
            }
        }


        public BaseTabbedPage(params object[] parametros)
        {
            try
            {
                // The runtime types of the arguments select the constructor, so every argument
                // must be non-null.
                Type [] tiposParametros = parametros.Select(p => p?.GetType()).ToArray();
                var modeloVista = (T)typeof(T).GetConstructor(tiposParametros).Invoke(parametros);
                BindingContext = modeloVista;
            }
            catch (Exception e)
            {
                Nucleo.Utilidades.Log.e(e.Message, e);
                throw;
            }
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            typeof(T).GetMethod("OnAppearing").Invoke(BindingContext, new object[0]);


        }

        protected override void OnDisappearing()
        {
            // The view model is notified before the framework handling, which is the reverse of
            // the order in OnAppearing.
            typeof(T).GetMethod("OnDisappearing").Invoke(BindingContext, new object[0]);

            base.OnDisappearing();

        }

        protected override bool OnBackButtonPressed()
        {

            // As in the content pages, a view model returning false blocks
            // the back button on a tabbed page.
            object resultado = typeof(T).GetMethod("OnBackButtonPressed").Invoke(BindingContext, new object[0]);
            // Unlike the content pages, the result is not cast. A null or non-bool result
            // therefore falls through to the default back behaviour instead of throwing.
            if (resultado is bool permitir && !permitir)
                return true;

            return base.OnBackButtonPressed();
        }


    }

}
