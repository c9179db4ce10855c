/*
 * Builds a page's view model by reflection, sets it as the page's BindingContext, and relays page
 * lifecycle events to it by calling public view model methods named OnAppearing, OnDisappearing,
 * OnBackButtonPressed and OnPopped. BaseContentPage takes the view model type as an argument and
 * keeps it, while BaseContentPage<T> uses T itself. Any failure while building the view model is
 * logged and rethrown, so the page is not created.
 */
using Renrotix.Nucleo.Utilidades;
using Renrotix.Presentacion.ModeloVista;
using System;
using System.Linq;
using System.Reflection;

namespace Renrotix.Presentacion.Vista
{
    /// <summary>
    /// Common root for both content page variants. Its overrides only call the framework so that
    /// subclasses can override them, and its OnPopped is an empty hook.
    /// </summary>
    public abstract class BaseContentPageBase : Microsoft.Maui.Controls.ContentPage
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

        /// <summary>
        /// This is not a framework callback: it runs only when some caller invokes it on the page,
        /// and the derived pages forward it to their view model.
        /// </summary>
        public virtual void OnPopped()
        {

        }



    }
    public abstract class BaseContentPage : BaseContentPageBase
    {
        #region MODELOVISTA DE LA PAGINA
        /// <summary>
        /// Used both to build the BindingContext and, in every lifecycle override, to look up the
        /// view model method to call by name.
        /// </summary>
        readonly System.Type TipoModeloVista;

        public BaseContentPage(System.Type tipoModeloVista)
        {
            TipoModeloVista = tipoModeloVista;
            try
            {
                // The type needs a public parameterless constructor. Without one, GetConstructor
                // yields null and Invoke throws, and the catch logs and rethrows that exception.
                var modeloVista = TipoModeloVista.GetConstructor(System.Type.EmptyTypes).Invoke(new object[0]);
                BindingContext = modeloVista;
            }
            catch (Exception e)
            {
                Nucleo.Utilidades.Log.e(e.Message, e);
                throw;
            }
        }


        public BaseContentPage(System.Type tipoModeloVista, params object[] parametros)
        {
            TipoModeloVista = tipoModeloVista;
            try
            {
                // The constructor is chosen from the runtime types of the arguments. A null
                // argument puts a null entry in this array, which GetConstructor rejects, so every
                // argument must be non-null.
                System.Type[] tiposParametros = parametros.Select(p => p?.GetType()).ToArray();
                var modeloVista = TipoModeloVista.GetConstructor(tiposParametros).Invoke(parametros);
                BindingContext = modeloVista;
            }
            catch (Exception e)
            {
                Nucleo.Utilidades.Log.e(e.Message, e);
                throw;
            }
        }


        #endregion
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The framework handling runs before the view model's OnAppearing. OnDisappearing
            // below uses the reverse order and notifies the view model before the base call.
            TipoModeloVista.GetMethod("OnAppearing").Invoke(BindingContext, new object[0]);
        }

        protected override void OnDisappearing()
        {
            TipoModeloVista.GetMethod("OnDisappearing").Invoke(BindingContext, new object[0]);

            base.OnDisappearing();

        }

        protected override bool OnBackButtonPressed()
        {

            // The view model's result must be a bool, or the cast throws. False makes the page
            // return true, which tells the platform the press is handled, so the page stays. True
            // falls back to the default back navigation.
            bool retorno = (bool)TipoModeloVista.GetMethod("OnBackButtonPressed").Invoke(BindingContext, new object[0]);

            if (!retorno)
                return true;

            return base.OnBackButtonPressed();
        }


        public override void OnPopped()
        {
            base.OnPopped();
            TipoModeloVista.GetMethod("OnPopped").Invoke(BindingContext, new object[0]);
        }



    }

    /// <summary>
    /// Behaves like BaseContentPage, but the view model type is the type argument, so no type field
    /// is stored and the view model is also exposed as T.
    /// </summary>
    public abstract class BaseContentPage<T> : BaseContentPageBase
        where T : BaseModeloVista
    {
        #region MODELOVISTA DE LA PAGINA
        public T ModeloVista
        {
            // Returns null if BindingContext is later replaced by an object that is not a T.
            get { return BindingContext as T; }
        }



        public BaseContentPage()
        {
            try
            {
                var constructor = typeof(T).GetConstructor(Type.EmptyTypes);
                if(constructor == null)
                {
                    throw new Exception("No se ha encontrado el constructor para la clase " + (typeof(T)?.ToString()));
                }
                var modeloVista = (T)constructor.Invoke(new object[0]);
                BindingContext = modeloVista;
            }
            catch (Exception e)
            {
                Nucleo.Utilidades.Log.e(e.Message, e);
                throw;
            }
        }


        public BaseContentPage(params object[] parametros)
        {
            try
            {
                Type[] tiposParametros = parametros.Select(p => p?.GetType()).ToArray();
                var constructor = typeof(T).GetConstructor(tiposParametros);
                if (constructor == null)
                {
                    // The message lists the full names of the argument types to show which
                    // constructor signature was searched for. For example, a string and an int
                    // give {System.String,System.Int32}.
                    throw new Exception("No se ha encontrado el constructor para la clase " + (typeof(T)?.ToString()) + " para los tipos siguientes {" + String.Join(",", tiposParametros.Select(t => t.FullName))+"}");
                }
                var modeloVista = (T)constructor.Invoke(parametros);
                BindingContext = modeloVista;
            }
            catch (Exception e)
            {
                Nucleo.Utilidades.Log.e(e.Message, e);
                throw;
            }
        }

        #endregion
        protected override void OnAppearing()
        {
            base.OnAppearing();

            typeof(T).GetMethod("OnAppearing").Invoke(BindingContext, new object[0]);
        }

        protected override void OnDisappearing()
        {
            typeof(T).GetMethod("OnDisappearing").Invoke(BindingContext, new object[0]);

            base.OnDisappearing();

        }

        protected override bool OnBackButtonPressed()
        {

            bool retorno = (bool)typeof(T).GetMethod("OnBackButtonPressed").Invoke(BindingContext, new object[0]);

            if (!retorno)
                return true;

            return base.OnBackButtonPressed();
        }


        public override void OnPopped()
        {
            base.OnPopped();
            typeof(T).GetMethod("OnPopped").Invoke(BindingContext, new object[0]);
        }



    }

}
