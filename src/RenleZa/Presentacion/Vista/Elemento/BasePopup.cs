/*
 * Shows and hides popups with slide animations, and keeps the last popup created or pushed in the
 * static CurrentPopup, which is the one PopPopup closes. PushPopupAsync shows a popup and
 * completes only after its Closed event fires, while PushPopup shows one without waiting for it to
 * close. PopPopup slides the content down and then closes the popup. The generic subclass builds
 * its view model by reflection, sets it as the BindingContext, and ties opening and closing to the
 * view model's lifecycle calls.
 */
using CommunityToolkit.Maui.Views;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Presentacion.ModeloVista;
using RenleZa.Nucleo.Utilidades;

namespace RenleZa.Presentacion.Vista.Elemento
{
    public abstract class BasePopup : Popup
    {
        /// <summary>
        /// Both constructors and both push methods set this, so it names the most recent popup
        /// rather than necessarily the one on screen.
        /// </summary>
        public static BasePopup CurrentPopup { get; private set; }
        private bool _CanPopup = true;
        private readonly uint AnimationLenght = 200;
        private static bool _FirstTimeAppearing = true;

        public BasePopup()
        {
            CurrentPopup = this;
        }

        public static async Task PushPopupAsync(BasePopup popup, Page page = null)
        {
            // AutoReset means a single Set releases exactly one waiting WaitOne.
            EventWaitHandle waitHandle = new(false, EventResetMode.AutoReset);
            CurrentPopup = popup;
            // A popup shown again (the image selector keeps its instance) may be popped again.
            popup._CanPopup = true;
            popup.Closed += (sender, e) =>
            {
                waitHandle.Set();
            };
            // When page is null, MainPage must be a NavigationPage. The show is started without
            // awaiting so the slide-in runs while the popup appears.
            var showTask = PopupExtensions.ShowPopupAsync(page ??
                (Application.Current.MainPage as NavigationPage).CurrentPage, popup);
            await popup.AnimacionAbrirPopUp();
            await showTask;
            // WaitOne blocks, so it runs on a pool thread rather than the UI thread. The method
            // returns only after Closed has set the handle.
            await Task.Run(() => waitHandle.WaitOne());
        }

        public static async void PushPopup(BasePopup popup, Page page = null)
        {
            CurrentPopup = popup;
            var showTask = PopupExtensions.ShowPopupAsync(page ??
                (Application.Current.MainPage as NavigationPage).CurrentPage, CurrentPopup);
            await popup.AnimacionAbrirPopUp();
            await showTask;
        }

        public static async Task PopPopup(Page page = null)
        {
            var popup = CurrentPopup;
            // A null popup, or one already being popped, makes this call do nothing.
            if (popup != null && popup._CanPopup)
            {
                // Cleared before the slide-out so a second PopPopup during the animation does
                // nothing; showing the popup again sets it back.
                popup._CanPopup = false;
                // The slide-out is awaited before closing so it stays visible.
                await popup.AnimacionCerrarPopUp();
                await CurrentPopup.CloseAsync();
            }
        }

        public void OnBackSwiped(object sender, SwipedEventArgs e)
        {
            Close();
        }

        private async Task AnimacionAbrirPopUp()
        {
                // The animation runs through the Dispatcher so Content is changed on the UI
                // thread. It moves the content back to its layout position over 200 ms with a
                // CubicOut easing.
                await Dispatcher.DispatchAsync(async () =>
                {
                    await Task.WhenAll
                        (
                        Content.TranslateTo(0, 0, AnimationLenght, Easing.CubicOut)
                        );
                });
        }

        private async Task AnimacionCerrarPopUp()
        {
            await Dispatcher.DispatchAsync(async () =>
            {
                await Task.WhenAll
                    (
                    Content.TranslateTo(0, 800, AnimationLenght)
                    );
            });
        }
    }

    public abstract class BasePopup<T> : BasePopup where T : BaseModeloVista
    {
        /// <summary>
        /// Null if BindingContext is later replaced by an object that is not a T.
        /// </summary>
        public T ModeloVista => BindingContext as T;

        public BasePopup()
        {
            try
            {
                // If T has no parameterless constructor, the resulting exception is logged and
                // rethrown, so the popup is never built.
                var constructor = typeof(T).GetConstructor(Type.EmptyTypes);
                var instance = (T)constructor.Invoke(new object[] { });
                this.BindingContext = instance;
                UnirCicloVidaModeloVista();
            }
            catch (Exception ex)
            {
                Log.e(ex.Message, ex);
                throw ex;
            }
        }

        public BasePopup(params object[] parametros)
        {
            try
            {
                // Picks the constructor of T that matches the given arguments, which are then
                // passed to it unchanged.
                var constructor = BuscadorConstructor.Buscar(typeof(T), parametros);
                var instance = (T)constructor.Invoke(parametros);
                this.BindingContext = instance;
                UnirCicloVidaModeloVista();
            }
            catch (Exception ex)
            {
                Log.e(ex.Message, ex);
                throw ex;
            }
        }

        /// <summary>
        /// As BaseContentPage does for pages: opening the popup is the view model's appearing (its
        /// first one starts LoadDataAsync), and closing it is its disappearing and popping.
        /// </summary>
        private void UnirCicloVidaModeloVista()
        {
            // Each open, and not only the first, calls OnAppearing.
            Opened += (sender, e) => ModeloVista?.OnAppearing();
            Closed += (sender, e) =>
            {
                // Disappearing is always reported before popped.
                ModeloVista?.OnDisappearing();
                ModeloVista?.OnPopped();
            };
        }
    }
}
