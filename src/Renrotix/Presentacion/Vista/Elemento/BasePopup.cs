/*
 * Shows and closes CommunityToolkit popups with a slide animation, tracking in static properties
 * the popup on screen and the one that was current when it was built. The push methods set
 * CurrentPopup, start ShowPopupAsync on the given page or on the NavigationPage's visible page,
 * and run the opening slide. PopPopup slides the popup down, closes it and hands the current slot
 * back to PopupPadre. The generic subclass builds its view model by reflection as BindingContext.
 */
using Renrotix.Presentacion.ModeloVista;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Core;
using Renrotix.Nucleo.Utilidades;

namespace Renrotix.Presentacion.Vista.Elemento
{
    public abstract class BasePopup: Popup
    {
        public static BasePopup CurrentPopup { get; private set; }
        public static BasePopup PopupPadre { get; private set; }

        /// <summary>
        /// Duration in milliseconds of both slide animations.
        /// </summary>
        private readonly uint AnimationLenght = 200u;
        /// <summary>
        /// Cleared by PopPopup, so a repeated call for the same popup returns early instead of
        /// animating and closing it twice.
        /// </summary>
        bool _CanPopup = true;
        public  BasePopup()
        {
            // A popup built while another is current records that one as parent for PopPopup to
            // restore.
            if(CurrentPopup != null)
            {
                PopupPadre = CurrentPopup;
            }
            CurrentPopup = this;
            this.Color=Colors.Transparent;
        }
      
        public static async Task PushPopupAsync(BasePopup popup, Page page = null)
        {

            // Auto-reset handle set by the Closed handler; the last await blocks a pool thread on
            // it, so the task ends only once the popup has closed.
            EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            CurrentPopup = popup;
            popup.Closed += (sender, e) =>
            {
                waitHandle.Set();
            };
            var mostrar = (page ?? (Microsoft.Maui.Controls.Application.Current.MainPage as Microsoft.Maui.Controls.NavigationPage)
                        .CurrentPage).ShowPopupAsync(popup);
            // ShowPopupAsync is started before the slide and awaited after it, so both run
            // together.
            await popup.AnimacionAbrirPopUp();
            await mostrar;
            await Task.Run(() => { return waitHandle.WaitOne(); });
        }
        public static async void PushPopup(BasePopup popup, Page page = null)
        {
            CurrentPopup = popup;
            var mostrar = (page ?? (Microsoft.Maui.Controls.Application.Current.MainPage as Microsoft.Maui.Controls.NavigationPage)
                        .CurrentPage).ShowPopupAsync(CurrentPopup);
            await popup.AnimacionAbrirPopUp();
            await mostrar;
        }

        public static async Task PopPopup(Page page = null)
        {
            var popup = CurrentPopup;
            if (popup == null) return;
            if (!popup._CanPopup) return;
            popup._CanPopup = false;
            await popup.AnimacionCerrarPopUp();
            await popup.CloseAsync();
            // With no parent, CurrentPopup keeps pointing at the closed popup.
            if (PopupPadre != null)
            {
                CurrentPopup = PopupPadre;
            }
        }

        public void OnBackSwiped(object sender, SwipedEventArgs e)
        {
            Close();
        }

        private async Task AnimacionAbrirPopUp()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Task.WhenAll(
                    Content.TranslateTo(0, 0, AnimationLenght, Easing.CubicOut)
                );
            });
        }

        private async Task AnimacionCerrarPopUp()
        {
            // Slides content 800 units down on the popup's dispatcher before CloseAsync runs.
            await Dispatcher.DispatchAsync(async () =>
            {
                await Task.WhenAll(
                    Content.TranslateTo(0, 800, AnimationLenght)
                );
            });
        }
    }

    public abstract class BasePopup<T> : BasePopup where T : BaseModeloVista
    {
        public BasePopup()
        {
            try
            {
                // T needs a public parameterless constructor; any failure here is logged and
                // rethrown.
                T _context = (T)typeof(T).GetConstructor(Type.EmptyTypes).Invoke(null);
                BindingContext = _context;
            }catch(Exception ex)
            {
                Log.e(ex.Message, ex);
                throw;
            }
        }
        public BasePopup(params object[] parametros)
        {
            try
            {
                // The constructor is matched on the arguments' runtime types, e.g. (5, "a") looks
                // up T(int, string).
                Type[] tipos = parametros.Select(p => p?.GetType()).ToArray();
                T _context = (T)typeof(T).GetConstructor(tipos).Invoke(parametros);
                BindingContext = _context;
            }
            catch (Exception ex)
            {
                Log.e(ex.Message, ex);
                throw;
            }
        }
    }
}
