/*
 * Bottom-sheet popup that lets the user pick camera or gallery, then runs the matching callback.
 * The constructor builds a grid with a dimmed background layer, which starts transparent, and a
 * white card holding a title, two side-by-side options and a cancel label. AbrirPopUp pushes the
 * popup and animates it in over 200 ms, and CerrarPopUp animates it out over 100 ms before popping
 * it. Tapping the background or cancel only closes the popup, while tapping an option closes it
 * and then awaits its callback. _ClosingView stops the two private close helpers from starting a
 * second close.
 */
using System;
using System.Threading.Tasks;
using RenleZa.Presentacion.Vista.Elemento;
using Microsoft.Maui.Animations;
using RenleZa.Nucleo.Componentes;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;
using RenleZa.Recursos.Diccionario;
using RenleZa.Nucleo.Elementos;

namespace RenleZa.Nucleo.Componentes
{
    public class SelectorImagenPage : BasePopup
    {
        /// <summary>
        /// Dimming layer behind the card. Its opacity goes from 0 to 1 on open and back to 0 on
        /// close, and tapping it closes the popup.
        /// </summary>
        private readonly StackLayout BackgroundLayout;
        /// <summary>
        /// Animation durations in milliseconds: 200 for opening, 100 for closing.
        /// </summary>
        private readonly uint OpenAnimationLenght = 200;
        private readonly uint CloseAnimationLenght = 100;
        /// <summary>
        /// True only while CerrarPopUp is running.
        /// </summary>
        private bool _ClosingView = false;
        /// <summary>
        /// The white card that slides, translated to 0 on open and 300 downward on close.
        /// </summary>
        private readonly Frame PopupSelectorImagen;

        public SelectorImagenPage(Func<Task> abrirCamara, Func<Task> abrirGaleria)
        {
            var swipeToRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeToRight.Swiped += OnBackSwiped;

            // Root content anchored to the bottom of the popup; a right swipe on it goes to
            // OnBackSwiped.
            Grid grid = new Grid
            {
                BackgroundColor = Colors.Transparent,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 850,
            };

            BackgroundLayout = new StackLayout
            {
                BackgroundColor = Colors.Black.MultiplyAlpha(0.5f),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Opacity = 0,
            };

            // Tapping the dimmed area closes without running either callback, and this same
            // recognizer is also attached to the cancel label.
            var backgroundTapRecognizer = new TapGestureRecognizer();
            backgroundTapRecognizer.Tapped += async (s, e) =>
            {
                await CerrarPopUp();
            };
            BackgroundLayout.GestureRecognizers.Add(backgroundTapRecognizer);

            PopupSelectorImagen = new Frame
            {
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                HasShadow = false,
                MinimumWidthRequest = 350,
                Margin = 5,
                CornerRadius = 10
            };

            StackLayout PopupContenidoSelectorImagen = new StackLayout()
            {
                BackgroundColor = Colors.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing=15,
            };

            Label tituloPopup = new Label
            {
                Text = Traductor.Traducir("general.elegirOpcion"),
                TextColor = Colors.Black,
                FontSize=Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                FontAttributes=FontAttributes.Bold,
            };

            // Two equal star columns, with the camera in column 0 and the gallery in column 1.
            Grid grdMenu = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
            };

            StackLayout btnCamara = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Image
                    {
                         Source="icono_camara",
                        HeightRequest = 48,
                        WidthRequest = 48
                    },
                    new Label
                    {
                        Text = Traductor.Traducir("general.camara"),
                        FontSize=Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Colors.Gray,
                    }
                }
            };

            var camaraTapRecognizer = new TapGestureRecognizer();
            // The popup is fully animated out and popped before the camera callback starts, so the
            // callback runs with the popup gone; the gallery button keeps the same order.
            camaraTapRecognizer.Tapped += async (s, e) =>
            {
                await CerrarPopUp();
                await abrirCamara();
            };
            btnCamara.GestureRecognizers.Add(camaraTapRecognizer);

            StackLayout btnGaleria = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Image
                    {
                         Source="icono_galeria",
                        HeightRequest = 48,
                        WidthRequest = 48
                    },
                    new Label
                    {
                        Text = Traductor.Traducir("general.galeria"),
                        FontSize=Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                        HorizontalTextAlignment = TextAlignment.Center,
                        TextColor = Colors.Gray,
                    }
                }
            };
            var galeriaTapRecognizer = new TapGestureRecognizer();
            galeriaTapRecognizer.Tapped += async (s, e) =>
            {
                await CerrarPopUp();
                await abrirGaleria();
            };
            btnGaleria.GestureRecognizers.Add(galeriaTapRecognizer);

            Label cancelar = new Label
            {
                Text = Traductor.Traducir("general.cancelar"),
                TextColor = Colors.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.End,
            };
            // Reuses the background recognizer, so cancel acts exactly like tapping outside the
            // card.
            cancelar.GestureRecognizers.Add(backgroundTapRecognizer);

            grdMenu.Add(btnCamara, 0, 0);
            grdMenu.Add(btnGaleria, 1, 0);
            PopupContenidoSelectorImagen.Children.Add(tituloPopup);
            PopupContenidoSelectorImagen.Children.Add(grdMenu);
            PopupContenidoSelectorImagen.Children.Add(cancelar);
            PopupSelectorImagen.Content = PopupContenidoSelectorImagen;

            grid.GestureRecognizers.Add(swipeToRight);

            grid.Children.Add(BackgroundLayout);
            grid.Children.Add(PopupSelectorImagen);
            // Runs after the constructor returns. It waits 100 ms, then shifts the whole grid down
            // by the page height minus 200, so a height of 800 gives TranslationY 600; a height of
            // 0 or less, as before layout, leaves the grid where it is.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // The content might not be properly positioned. This is a workaround to move it back into place.
                await Task.Delay(100);
                var height = Application.Current.MainPage.Height;
                if (height > 0)
                {
                    grid.TranslationY = height - 200;
                }
            });

            Content = grid;

            // A transparent popup color leaves only the dimmed layer and the card visible.
            Color = Colors.Transparent;
            CanBeDismissedByTappingOutsideOfPopup = true;
        }

        private void BotonCancelar_Clicked(object sender, EventArgs e)
        {
            // Ignores the request while a close is already running; the close task is started
            // without being awaited.
            if (!_ClosingView)
            {
                CerrarPopUp().SafeFireAndForget(false);
            }
        }

        private void OnClose()
        {
            // Same guard as the cancel handler.
            if (!_ClosingView)
            {
                CerrarPopUp().SafeFireAndForget(false);
            }
        }
        public async Task AbrirPopUp()
        {
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                // Pushes the popup over the current page of the main NavigationPage; when MainPage
                // is not a NavigationPage, null is passed instead.
                await PushPopupAsync(this, (Application.Current.MainPage as NavigationPage)?.CurrentPage);
                // Slide-in and fade-in run in parallel, so opening takes about 200 ms rather than
                // 400.
                await Task.WhenAll(
                                     PopupSelectorImagen.TranslateTo(0, 0, OpenAnimationLenght, Easing.CubicOut),
                                     BackgroundLayout.FadeTo(1, OpenAnimationLenght)
                                 );
            });
        }

        public async Task CerrarPopUp()
        {
            // Set before the animation and cleared only after the pop completes, so the guarded
            // helpers ignore calls made at any point during the close.
            _ClosingView = true;
            await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    // Smoothly taking the popup off-screen while fading out the background.
                    await Task.WhenAll(
                        PopupSelectorImagen.TranslateTo(0, 300, CloseAnimationLenght),
                        BackgroundLayout.FadeTo(0, CloseAnimationLenght)
                    );
                    // PopPopup waits until both out-animations have finished.
                    await PopPopup();
                });
            _ClosingView = false;
        }
    }
}
