using System.Reflection;
using CommunityToolkit.Maui.Views;
using RenleZa.Presentacion.Controles;
using RenleZa.Presentacion.ModeloVista.Elemento;
using RenleZa.Presentacion.Vista;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos;

namespace RenleZa.Nucleo.Utilidades;

/// <summary>
/// Utilidades comunes a varias pantallas.
/// </summary>
public static class UtilidadesPresentacion
{
    #region Constantes

    /// <summary>
    /// Constante de opacidad visible
    /// </summary>
    public const int OPACITY_VISIBLE = 1;

    /// <summary>
    /// Constante de opacidad invisible
    /// </summary>
    public const int OPACITY_INVISIBLE = 0;

    /// <summary>
    /// Duración de las animaciones.
    /// </summary>
    private const uint ANIMATION_DURATION = 200;

    /// <summary>
    /// Duración de las animaciones de entrada.
    /// </summary>
    private const uint ANIMATION_IN_DURATION = 200;

    /// <summary>
    /// Duración de las animaciones de salida.
    /// </summary>
    private const uint ANIMATION_OUT_DURATION = 100;

    #endregion

    #region Propiedades estáticas

    /// <summary>
    /// Color por defecto del placeholder.
    /// </summary>
    public static readonly Color ColorPlaceHolder = RecursosInfo.GrisClaro;

    /// <summary>
    /// Color por defecto del fondo de los campos bloqueados.
    /// </summary>
    public static readonly Color ColorBackroundCampoBloqueado =
        Color.FromArgb("#F5F5F5");

    /// <summary>
    /// Inicializa el IGestureRecognizer de los label para que no se cree varias isntancias en cada ciclo de la propiedad TapGestureRecognizer.
    /// </summary>
    private static readonly IGestureRecognizer TapGestureRecognizer = TapGestureRecognizerCreator();

    #endregion

    #region Instanciación

    /// <summary>
    /// Constante del evento de notificación de campo obligatorio
    /// </summary>
    public const string CAMPO_OBLIGATORIO = "obligatorio";

    #endregion

    /// <summary>
    /// Método que se encarga de crear una instancia de la página
    /// </summary>
    /// <param name="pagina">Tipo de página</param>
    /// <param name="parametros">Parámetros del constructor</param>
    /// <returns> Instancia de la página</returns>
    public static Page InstanciarPagina(Type pagina, params object[] parametros)
    {
        try
        {
            // Activator wraps constructor exceptions in TargetInvocationException. The inner
            // exception is logged and rethrown so callers see the real error.
            return (Page)Activator.CreateInstance(pagina, parametros);
        }
        catch (TargetInvocationException tie)
        {
            Log.e("Error al crear instancia de la Página " + pagina?.Name, tie.InnerException);
            // A plain throw of the inner exception restarts its stack trace at this line.
            throw tie.InnerException;
        }
    }

    /// <summary>
    /// Método que se encarga de crear una instancia del popup
    /// </summary>
    /// <param name="pagina">Tipo de página</param>
    /// <param name="parametros">Parámetros del constructor</param>
    /// <returns> Instancia de la página</returns>
    public static BasePopup InstanciarPopup(Type pagina, params object[] parametros)
    {
        try
        {
            // A type that is not a BasePopup fails at this cast with InvalidCastException, which
            // is not caught here.
            return (BasePopup)Activator.CreateInstance(pagina, parametros);
        }
        catch (TargetInvocationException tie)
        {
            Log.e("Error al crear instancia del Popup " + pagina?.Name, tie.InnerException);
            // Constructor failures come out as the inner exception, the same as in
            // InstanciarPagina.
            throw tie.InnerException;
        }
    }

    /// <summary>
    /// Método que obtiene la página base del ensamblado 
    /// </summary>
    /// <returns>Página base de la aplicación</returns>
    public static Type ObtenerPaginaBaseEnEnsamblado()
    {
        return ObtenerPaginaEnEnsamblado("PaginaBase");
    }

    /// <summary>
    /// Método que obtiene la página del ensamblado que estamos trabajando
    /// </summary>
    /// <param name="nombrePagina">Nombre de la página sin el sufijo "Vista"</param>
    /// <returns>Tipo que retornamos</returns>
    /// <exception cref="ArgumentException">Si no se encuentra el tipo</exception>
    public static Type ObtenerPaginaEnEnsamblado(string nombrePagina)
    {
        // Every type of every loaded assembly is scanned on each call. SingleOrDefault throws
        // InvalidOperationException when two assemblies define a Page with the same name.
        Type tipo = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(x => x.GetTypes())
                        .Where(t => t.IsSubclassOf(typeof(Page)))
                        .SingleOrDefault(t => t.Name.Equals(nombrePagina + "Vista"));

        if (tipo == null)
        {
            // Thrown only when nothing matches. The message reports the name without the suffix.
            throw new ArgumentException(
                String.Format("No se ha encontrado el tipo " + nombrePagina + " en ningún ensamblado"));
        }

        return tipo;
    }

    #region Page utils

    /// <summary>
    /// Comprueba si la página indicada en type es la página por la que vamos
    /// </summary>
    /// <param name="type">Tipo vista</param>
    /// <param name="pageBase">Página Base de la aplicación</param>
    /// <returns>Booleano</returns>
    public static bool PaginaModalEstaEnTop(Type type, Page pageBase = null)
    {
        return PaginaModalEstaEnTop(type, out _, pageBase);
    }

    /// <summary>
    /// Comprueba si la página indicada en type es la última en el stack<br/>
    /// De ser del tipo, devuelve la misma página en el parámetro page
    /// </summary>
    /// <param name="type">Tipo de la vista</param>
    /// <param name="page">Devuelve la página de la vista</param>
    /// <param name="pageBase">Página Base</param>
    /// <returns>Booleano</returns>
    public static bool PaginaModalEstaEnTop(Type type, out Page page, Page pageBase = null)
    {
        bool estaEnTop = false;
        page = null;
        // When no base page is given, MainPage is used. A null Navigation or an empty stack gives
        // false with page set to null.
        Page basePage = pageBase ?? Application.Current.MainPage;
        var modalStack = basePage?.Navigation?.ModalStack;
        if (modalStack is { Count: > 0 })
        {
            // Only the top modal is examined. If it is a NavigationPage of another type, the check
            // repeats on that page's own navigation stack.
            var lastPage = modalStack[^1];
            // The check is an exact type match, so a subclass of the given type does not count as
            // on top. The generic overload accepts subclasses.
            if (lastPage.GetType().Equals(type))
            {
                page = lastPage;
                estaEnTop = true;
            }
            else if (lastPage is NavigationPage)
            {
                estaEnTop = PaginaEstaEnTop(type, out page, lastPage);
            }
        }

        return estaEnTop;
    }

    /// <summary>
    /// Comprueba si la página modal indicada es la última en el modal stack 
    /// </summary>
    /// <param name="page">Devuelve la página en caso de pertenecer al mismo tipo</param>
    /// <param name="pageBase">Página base</param>
    /// <typeparam name="T">Tipo vista pasado a la función</typeparam>
    /// <returns>Retorna true si son vistas del mismo tipo, false en caso contrario</returns>
    public static bool PaginaModalEstaEnTop<T>(out T page, Page pageBase = null) where T : Page
    {
        bool estaEnTop = false;
        page = null;
        Page basePage = pageBase ?? Application.Current.MainPage;
        var modalStack = basePage?.Navigation?.ModalStack;
        if (modalStack is { Count: > 0 })
        {
            var lastPage = modalStack[^1];
            // Unlike the Type overload, any page assignable to T counts, including subclasses.
            if (lastPage is T p)
            {
                page = p;
                estaEnTop = true;
            }
            else if (lastPage is NavigationPage)
            {
                estaEnTop = PaginaEstaEnTop(out page, lastPage);
            }
        }

        return estaEnTop;
    }

    /// <summary>
    /// Comprueba si la página en navigationstack indicada en type es la última
    /// </summary>
    /// <param name="type">Tipo de la vista</param>
    /// <param name="pageBase">Página Base de la aplicación</param>
    /// <returns>Booleano</returns>
    public static bool PaginaEstaEnTop(Type type, Page pageBase = null)
    {
        return PaginaEstaEnTop(type, out _, pageBase);
    }

    /// <summary>
    /// Comprueba si la página en navigationstack indicada en type es la última <br/>
    /// Devuelve la propia página si está en navigationstack
    /// </summary>
    /// <param name="type">Tipo de la vista</param>
    /// <param name="page">Devuelve la propia página</param>
    /// <param name="pageBase">Página base</param>
    /// <returns>Booleano</returns>
    public static bool PaginaEstaEnTop(Type type, out Page page, Page pageBase = null)
    {
        bool estaEnTop = false;
        page = null;
        Page basePage = pageBase ?? Application.Current.MainPage;
        var navStack = basePage?.Navigation?.NavigationStack;
        if (navStack is { Count: > 0 })
        {
            var lastPage = navStack[^1];
            // Exact type match against the last page of the navigation stack. A NavigationPage on
            // top is searched recursively through its own stack.
            if (lastPage.GetType().Equals(type))
            {
                page = lastPage;
                estaEnTop = true;
            }
            else if (lastPage is NavigationPage)
            {
                estaEnTop = PaginaEstaEnTop(type, out page, lastPage);
            }
        }

        return estaEnTop;
    }
    
    /// <summary>
    /// Comprueba si la página en navigationstack indicada en type es la última <br/>
    /// Devuelve la propia página de tipo en el parámetro page
    /// </summary>
    /// <param name="page">Devuelve la página de la vista pasada por tipo</param>
    /// <param name="pageBase">Página base</param>
    /// <typeparam name="T">Vista</typeparam>
    /// <returns>Booleano</returns>
    public static bool PaginaEstaEnTop<T>(out T page, Page pageBase = null) where T : Page
    {
        bool estaEnTop = false;
        page = null;
        Page basePage = pageBase ?? Application.Current.MainPage;
        IReadOnlyList<Page> navStack = basePage?.Navigation?.NavigationStack;
        if (navStack != null && navStack.Count > 0)
        {
            var lastPage = navStack[^1];
            if (lastPage is T p)
            {
                page = p;
                estaEnTop = true;
            }
            else if (lastPage is NavigationPage)
            {
                estaEnTop = PaginaEstaEnTop(out page, lastPage);
            }
        }

        return estaEnTop;
    }

    #endregion

    #region Animaciones, efectos y eventos GUI

    /// <summary>
    /// Obtiene el scroll view padre de una vista.
    /// </summary>
    /// <param name="view">Vista de la que se busca el scroll view padre</param>
    /// <returns>Scroll view padre o null si no lo hay</returns>
    public static ScrollView ObtenerScrollViewParent(View view)
    {
        Element parentElement = view.Parent;

        while (parentElement != null)
        {
            if (parentElement is ScrollView scrollView)
            {
                return scrollView;
            }
            else
            {
                parentElement = parentElement.Parent;
            }
        }

        return null;
    }

    /// <summary>
    /// Obtiene la vista más alta por encima del expander sin llegar al scroll view.
    /// </summary>
    /// <param name="expander">Expander del que se parte</param>
    /// <param name="scrollView">Scroll view padre</param>
    /// <returns>Vista hija del scroll view que contiene al expander</returns>
    public static View ObtenerVistaHijoScrollParent(Expander expander, ScrollView scrollView)
    {
        View vistaHijoScroll = expander;
        Element parentElement = expander.Parent;

        while (parentElement != null)
        {
            if (parentElement is View vista)
            {
                // The walk stops at the scroll view, so the result is its direct child that
                // contains the expander, or the expander itself.
                if (vista.Id == scrollView.Id)
                {
                    break;
                }

                vistaHijoScroll = vista;

                parentElement = vista.Parent;
            }
            else
            {
                // A parent that is not a View ends the walk, and the last View reached is
                // returned.
                break;
            }
        }

        return vistaHijoScroll;
    }

    public static void ScrollOnExpanderTapped(object sender, EventArgs e)
    {
        Expander expander = sender as Expander;
        // The sender is cast before the null check, so a sender that is not an Expander makes
        // ObtenerScrollViewParent throw.
        ScrollView scrollView = ObtenerScrollViewParent(expander);

        if (expander == null || scrollView == null)
        {
            return;
        }

        View vistaPadre = expander;
        while (vistaPadre.Parent is View vistaSuperior && vistaSuperior != scrollView && vistaSuperior != scrollView.Content)
        {
            vistaPadre = vistaSuperior;
        }

        if (expander.IsExpanded)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The wait gives the expander time to lay out its content before positions are
                // read.
                await Task.Delay(200);
                var height1 = Application.Current.MainPage.Height;
                var height2 = scrollView.ScrollY + scrollView.Height;

                // Y is relative to the scroll content, so this checks whether the bottom edge of
                // the section is below the visible area. If so, it scrolls down by the section's
                // height.
                if (vistaPadre.Y + vistaPadre.Height > height2)
                {
                    await scrollView.ScrollToAsync(scrollView.ScrollX, scrollView.ScrollY + vistaPadre.Height, true);
                }
            });
        }
    }

    /// <summary>
    /// Método que se encarga de ejecutar la animación de cambio de color
    /// </summary>
    /// <param name="sender">El origen de la pulsación</param>
    /// <param name="e">Argumento del evento pulsación</param>
    /// <param name="newColor">Color a cambiar</param>
    /// <param name="length">Longitud de la animación</param>
    public static async Task VisualElementBackgroundChangeTo(VisualElement sender, EventArgs e, Color newColor,
        uint length = ANIMATION_DURATION)
    {
        //Guardo en una variable auxiliar el color origen que tenía el propio elemento
        Color actualColor = sender.BackgroundColor;

        //Cambio el color de fondo con la animación
        await sender.ChangeBackgroundColorTo(newColor, length, Easing.SinOut);

        //Realizo la animación inversa de retorno a su color normal de fondo
        await sender.ChangeBackgroundColorTo(actualColor, length, Easing.SinIn);
    }

    /// <summary>
    /// Método que se encarga de ejecutar la animación de cambio de la propiedad Opacity
    /// </summary>
    /// <param name="sender">El origen de la pulsación</param>
    /// <param name="e">Argumento del evento pulsación</param>
    /// <param name="opacy">Opacidad a la que vamos a cambiar</param>
    /// <param name="length">Longitud de la animación</param>
    public static async Task ChangeOpacyToAnimation(VisualElement sender, EventArgs e, double opacy = 0.8,
        uint length = ANIMATION_DURATION)
    {
        // It fades down to the given opacity and then back to fully opaque, which takes twice the
        // length in total.
        await sender.FadeTo(opacy, length, Easing.SinOut);
        await sender.FadeTo(OPACITY_VISIBLE, length, Easing.SinIn);
    }

    /// <summary>
    /// Método que se encarga de ejecutar la animación de cambio del tamaño del<br/>
    /// elemento indicado 
    /// </summary>
    /// <param name="sender">El origen de la pulsación</param>
    /// <param name="e">Argumento del evento pulsación</param>
    /// <param name="scale">Escala de la animación</param>
    /// <param name="length">Longitud de la animación</param>
    public static async Task ButtonZoomToAnimation(VisualElement sender, EventArgs e, double scale = 0.8,
        uint length = ANIMATION_DURATION)
    {
        await sender.ScaleTo(scale, length, Easing.SinOut);
        // OPACITY_VISIBLE is 1, so here it serves as the normal scale to return to.
        await sender.ScaleTo(OPACITY_VISIBLE, length, Easing.SinIn);
    }

    #endregion

    #region Eventos comunes
    
    /// <summary>
    /// Suscribe las instancia a la notificación de campo obligatorio
    /// </summary>
    /// <param name="campoObligatorio">Campo obligatorio</param>
    /// <typeparam name="T">Tipo de clase del campo obligatorio</typeparam>
    /// <exception cref="ArgumentException">Argumento inválido</exception>
    public static void SubscribirNotificacionCampoObligatorio<T>(View campoObligatorio) where T : class
    {
        switch (campoObligatorio)
        {
            case Entry:
            case Editor:
            case PickerWithoutBorders:
                campoObligatorio.Focused += Vista_Focused;
                break;
            case Label:
                // The shared TapGestureRecognizer instance is added, so the exact same object can
                // be removed later.
                campoObligatorio.GestureRecognizers.Add(TapGestureRecognizer);
                break;
            case NullDatePicker:
                campoObligatorio.Focused += Vista_Focused;
                break;
            default:
                // Types other than those listed are rejected before any subscription is made, so a
                // failed call leaves nothing registered.
                throw new ArgumentException("No se ha programado el SubscribirNotificacionCampoObligatorio para tipo " +
                                            campoObligatorio.GetType().Name + ".");
        }

        // The same T and sender must be used to unsubscribe. Only a NotificarCamposObligatorios
        // call with a context of type T reaches this handler.
        MessagingCenter.Subscribe<T>(campoObligatorio, CAMPO_OBLIGATORIO, (sender) => { MarcarCampoObligatorio(campoObligatorio); });
    }

    /// <summary>
    /// Desuscribe las instancia del la notificación de campo obligatorio
    /// </summary>
    /// <param name="vista">Vista sobre la que se actúa</param>
    /// <typeparam name="T">Tipo de la clase de la que extiende la vista</typeparam>
    /// <exception cref="ArgumentException">Argumento inválido</exception>
    public static void UnSubscribirNotificacionCampoObligatorio<T>(View vista) where T : class
    {
        switch (vista)
        {
            case Entry:
            case Editor:
            case PickerWithoutBorders:
                vista.Focused -= Vista_Focused;
                break;
            case Label:
                vista.GestureRecognizers.Remove(TapGestureRecognizer);
                break;
            case NullDatePicker:
                vista.Focused -= Vista_Focused;
                break;
            default:
                throw new ArgumentException(
                    "No se ha programado el UnSubscribirNotificacionCampoObligatorio para tipo " +
                    vista.GetType().Name + ".");
        }

        // The MessagingCenter subscription is removed only after the switch accepts the type. For
        // an unsupported type it throws and nothing is removed.
        MessagingCenter.Unsubscribe<T>(vista, CAMPO_OBLIGATORIO);
    }

    /// <summary>
    /// Evento de vista Focused
    /// </summary>
    /// <param name="sender">Sender que ha provocado el focus</param>
    /// <param name="eventArgs">Argumentos del evento focused</param>
    private static void Vista_Focused(object sender, EventArgs eventArgs)
    {
        // The cast gives null for a sender that is not a View. LimpiarFoco then throws a
        // NullReferenceException while building its error message.
        LimpiarFoco(sender as View);
    }

    /// <summary>
    /// Función que devuelve el TapGestureRecognizer del campo obligatorio
    /// </summary>
    /// <returns>TapGestureRecognizer del evento lanzado por el campo obligatorio</returns>
    private static IGestureRecognizer TapGestureRecognizerCreator()
    {
        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += Vista_Focused;
        return tapGestureRecognizer;
    }

    /// <summary>
    /// Lanza el evento para limpiar el foco de los campos obligatorios
    /// </summary>
    /// <param name="vista">Input view sobre el que se actúa el foco</param>
    /// <exception cref="ArgumentException">Excepción por parámetro inválido</exception>
    public static void LimpiarFoco(View vista)
    {
        if (vista is Entry entry)
        {
            // Each reset is queued on the control's dispatcher and not awaited, so it can run
            // after this method has returned.
            entry.Dispatcher.DispatchAsync(() =>
            {
                // Only a red mark is reset to ColorPlaceHolder, so a custom placeholder color is
                // left as it is.
                if (entry.PlaceholderColor == RecursosInfo.RojoIncorrecto)
                {
                    entry.PlaceholderColor = ColorPlaceHolder;
                }
            });
        }
        else if (vista is Editor editor)
        {
            editor.Dispatcher.DispatchAsync(() =>
            {
                if (editor.PlaceholderColor == RecursosInfo.RojoIncorrecto)
                {
                    editor.PlaceholderColor = ColorPlaceHolder;
                }
            });
        }
        else if (vista is PickerWithoutBorders picker)
        {
            picker.Dispatcher.DispatchAsync(() =>
            {
                if (picker.PlaceholderColor == RecursosInfo.RojoIncorrecto)
                {
                    picker.PlaceholderColor = ColorPlaceHolder;
                }
            });
        }
        else if (vista is Label label)
        {
            label.Dispatcher.DispatchAsync(() =>
            {
                // For labels the mark is kept in TextColor, not in a placeholder color.
                if (label.TextColor == RecursosInfo.RojoIncorrecto)
                {
                    label.TextColor = ColorPlaceHolder;
                }
            });
        }
        else if (vista is NullDatePicker datePicker)
        {
            datePicker.Dispatcher.DispatchAsync(() =>
            {
                if (datePicker.TextColor == RecursosInfo.RojoIncorrecto)
                {
                    datePicker.TextColor = ColorPlaceHolder;
                }
            });
        }
        else
        {
            throw new ArgumentException("No se ha programado el LimpiarFoco para tipo " + vista.GetType().Name + ".");
        }
    }

    /// <summary>
    /// Metodo que marca los campos obligatorios (Los rellena de color rojo)
    /// </summary>
    /// <param name="vista">Vista como parámetro del método</param>
    /// <exception cref="ArgumentException">Argumento inválido</exception>
    public static void MarcarCampoObligatorio(View vista)
    {
        if (vista is Entry entry)
        {
            // Read-only or disabled fields are never marked, as they cannot be filled in.
            if (entry.IsReadOnly == false && entry.IsEnabled)
            {
                entry.Dispatcher.DispatchAsync(() =>
                {
                    if (string.IsNullOrWhiteSpace(entry.Text))
                    {
                        // Whitespace-only text is cleared so the red placeholder can be seen.
                        entry.Text = null;
                        entry.PlaceholderColor = RecursosInfo.RojoIncorrecto;
                    }
                });
            }
        }
        else if (vista is Editor editor)
        {
            if (editor.IsReadOnly == false && editor.IsEnabled)
            {
                editor.Dispatcher.DispatchAsync(() => { 
                    if (string.IsNullOrWhiteSpace(editor.Text))
                {
                    editor.Text = null;
                    editor.PlaceholderColor = RecursosInfo.RojoIncorrecto;
                }
                });
            }
        }
        else if (vista is PickerWithoutBorders picker)
        {
            if (picker.IsEnabled)
            {
                picker.Dispatcher.DispatchAsync(() => {
                    // An empty string also counts as no selection.
                    if (picker.SelectedItem == null || picker.SelectedItem.Equals(string.Empty))
                {
                    picker.PlaceholderColor = RecursosInfo.RojoIncorrecto;
                }
                });
            }
        }
        else if (vista is Label label)
        {
            if (label.IsEnabled)
            {
                label.Dispatcher.DispatchAsync(() => { 
                    // A label is marked unless its TextColor is exactly Black. Black appears to be
                    // the color used for a filled label.
                    if (label.TextColor != Colors.Black)
                {
                    label.TextColor = RecursosInfo.RojoIncorrecto;
                }
                });
            }
        }
        else if (vista is NullDatePicker datePicker)
        {
            if (datePicker.IsEnabled)
            {
                datePicker.Dispatcher.DispatchAsync(() => {
                    // Only a null date counts as empty for this picker.
                    if (datePicker.Date == null)
                {
                    datePicker.TextColor = RecursosInfo.RojoIncorrecto;
                }
                });
            }
        }
        else
        {
            // An unsupported type throws before any enclosing expander is opened.
            throw new ArgumentException("No se ha programado el MarcarCampoObligatorio para tipo " +
                                        vista.GetType().Name + ".");
        }

        // Abrir los contenedores padres, para poder marcar el campo como incorrecto.
        Element parent = vista.Parent;
        
        // Every Expander up the parent chain is opened, not only the nearest one, so a field
        // nested inside several expanders becomes visible.
        while (parent != null)
        {
            if (parent is Expander expander)
            {
                expander.Dispatcher.DispatchAsync(() =>
                {
                    expander.IsExpanded = true;
                });
            }

            parent = parent.Parent;
        }
    }

    /// <summary>
    /// Notifica todos los campos obligatorios
    /// </summary>
    /// <param name="context">Contexto de la vista</param>
    public static void NotificarCamposObligatorios<T>(T context) where T : class
    {
        MessagingCenter.Send(context, CAMPO_OBLIGATORIO);
    }

    #endregion


    #region Animaciones

    /// <summary>
    /// Método que se encarga de ejecutar la animacion de cambio de color del campo self 
    /// </summary>
    /// <param name="self">Campo al que se cambia de color el campo</param>
    /// <param name="newColor">Nuevo color del campo</param>
    /// <param name="length">Longitud</param>
    /// <param name="easing">Elemento animación</param>
    /// <returns>Task boolean</returns>
    public static Task<bool> ChangeBackgroundColorTo(this VisualElement self, Color newColor, uint length = 200,
        Easing easing = null)
    {
        Color fromColor;

        var task = Task.FromResult(false);

        // If this animation is already running on the element, a task already completed with false
        // is returned and no new animation starts.
        if (!self.AnimationIsRunning(nameof(ChangeBackgroundColorTo)))
        {
            fromColor = self.BackgroundColor;

            try
            {
                // Each RGBA channel is interpolated linearly. For example, red 0.2 to 0.8 at t =
                // 0.5 gives 0.2 + 0.5 * 0.6 = 0.5.
                Func<double, Color> transform =
                    (t) => Color.FromRgba(
                        fromColor.Red + t * (newColor.Red - fromColor.Red),
                        fromColor.Green + t * (newColor.Green - fromColor.Green),
                        fromColor.Blue + t * (newColor.Blue - fromColor.Blue),
                        fromColor.Alpha + t * (newColor.Alpha - fromColor.Alpha));

                task = TransmuteColorAnimation(
                    self,
                    nameof(ChangeBackgroundColorTo),
                    transform,
                    length,
                    easing);
            }
            catch (Exception)
            {
                // If starting the animation throws, the original background color is restored.
                self.BackgroundColor = fromColor;
            }
        }

        return task;
    }

    /// <summary>
    /// Método que se encarga de transmutar la animacion de cambio de color
    /// </summary>
    /// <param name="button">Botón al que se cambia de color</param>
    /// <param name="name">Nombre del computado</param>
    /// <param name="transform">Funcion que transforma</param>
    /// <param name="length">Longitud de la animación</param>
    /// <param name="easing">Elemento animacion</param>
    /// <returns>Task boolean</returns>
    private static Task<bool> TransmuteColorAnimation(
        this VisualElement button,
        string name,
        Func<double, Color> transform,
        uint length,
        Easing easing)
    {
        easing = easing ?? Easing.Linear;

        var taskCompletionSource = new TaskCompletionSource<bool>();

        // The finished callback passes whether the animation was cancelled, and this sets the task
        // result.
        button.Animate<Color>(name,
            transform,
            (Color color) => button.BackgroundColor = color,
            length: length,
            easing: easing,
            finished: (v, c) => taskCompletionSource.SetResult(c));

        return taskCompletionSource.Task;
    }

    #endregion

    #region Views

    /// <summary>
    /// Realiza un cambio de opacity a las visualElements pasadas por parámetros
    /// </summary>
    /// <param name="opacy">Cantidad de opacidad</param>
    /// <param name="length">Duración de la animación</param>
    /// <param name="easing">Animación</param>
    /// <param name="visualElements">Elementos a los que se le pondrá la opacidad</param>
    public static async Task ChangeOpacyTo(double opacy, uint length = 200, Easing easing = null,
        params VisualElement[] visualElements)
    {
        if (visualElements?.Length > 0)
        {
            // All elements fade at the same time, and the method finishes when the slowest one is
            // done. A null or empty list does nothing.
            await Task.WhenAll(visualElements.Select(visualElement => visualElement.FadeTo(opacy, length, easing))
                .ToList());
        }
    }

    /// <summary>
    /// Realiza un cambio de scale a las visualElements pasadas por parámetros
    /// </summary>
    /// <param name="newScale">Nueva escala de la vista</param>
    /// <param name="length">Duración de la animación</param>
    /// <param name="easing">Animación</param>
    /// <param name="visualElements">Elementos a los que se le pondrá la escala</param>
    public static async Task ChangeScaleTo(double newScale, uint length = 200, Easing easing = null,
        params VisualElement[] visualElements)
    {
        if (visualElements?.Length > 0)
        {
            // All elements are scaled at the same time. A null or empty list does nothing.
            await Task.WhenAll(visualElements.Select(visualElement => visualElement.ScaleTo(newScale, length, easing))
                .ToList());
        }
    }

    #endregion

    #region Navigation

    /// <summary>
    /// Quita todas las páginas
    /// </summary>
    /// <param name="page">Página de la que se parte</param>
    public static async Task PopAllPages(Page page)
    {
        // This does not remove pages from any stack. It only calls OnPopped on every
        // BaseContentPageBase it reaches, going through the Detail of a FlyoutPage and through
        // each page of a NavigationPage.
        if (page is BaseContentPageBase baseContentPageBase)
        {
            baseContentPageBase.OnPopped();
        }
        else if (page is FlyoutPage flyoutPage)
        {
            await PopAllPages(flyoutPage.Detail);
        }
        else if (page is NavigationPage navigationPage)
        {
            // Pages are visited from the bottom of the stack to the top, and each one is awaited
            // before the next.
            foreach (Page p in navigationPage.Navigation.NavigationStack)
            {
                await PopAllPages(p);
            }
        }
    }

    /// <summary>
    /// Quita todas las páginas modales
    /// </summary>
    public static async Task PopAllModalPages()
    {
        // The count is taken once before popping, so exactly that many PopModalAsync calls are
        // made, one per modal present at the start.
        int numModals = Application.Current.MainPage.Navigation.ModalStack.Count;

        for (int currModal = 0; currModal < numModals; currModal++)
        {
            // Each pop removes the top modal of MainPage. A modal pushed while this loop is
            // running changes which pages end up removed.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }

    public static void AddFocusAtributoAVistaAtributo(View vistaAtributoLibre, View atributo)
    {
        Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer = new Microsoft.Maui.Controls.TapGestureRecognizer
        {
            NumberOfTapsRequired = 1,
        };

        tapGestureRecognizer.Tapped += (sender, args) =>
        {
            if (atributo is Entry entry)
            {
                // Entries and Editors are focused only when they are editable and visible. Other
                // views also need IsEnabled.
                if (entry.IsReadOnly == false && atributo.IsVisible)
                {
                    entry.Focus();
                }
            }
            else if (atributo is Editor editor)
            {
                if (editor.IsReadOnly == false && atributo.IsVisible)
                {
                    editor.Focus();
                }
            }
            else if (atributo.IsEnabled && atributo.IsVisible)
            {
                atributo.Focus();
            }
        };

        // A new recognizer is created on each call, so calling this twice on the same view focuses
        // the field twice per tap.
        vistaAtributoLibre.GestureRecognizers.Add(tapGestureRecognizer);
    }
    
    /// <summary>
    /// Muestra la página de forma modal y espera hasta que se cierre.
    /// </summary>
    /// <param name="page">Página que se mostrará</param>
    /// <param name="basePage">Página Base</param>
    public static async Task PushModaAndWaitAsync(Page page, Page basePage = null)
    {
        // AutoReset lets exactly one WaitOne through per Set. The handler is registered before the
        // push so that no Disappearing event can be missed.
        EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

        // Disappearing also fires when another modal is pushed on top of this page. The stack
        // check makes only the real removal of the page release the wait.
        page.Disappearing += (sender2, e2) =>
        {
            // The base page is read again when the event fires, so with no basePage this checks
            // whatever MainPage is at that moment.
            if (!(basePage ?? Application.Current.MainPage).Navigation.ModalStack.Contains(page))
            {
                waitHandle.Set();
            }
        };
        await (basePage ?? Application.Current.MainPage).Navigation.PushModalAsync(page);

        // Blocks a thread-pool thread rather than the UI thread until the Disappearing handler
        // sets the handle. If the page never leaves the modal stack, this await never completes.
        await Task.Run(() => waitHandle.WaitOne());
    }

    /// <summary>
    /// Este método sólo recarga los datos del menú lateral.
    /// </summary>
    public static async Task RecargarMenuLateral()
    {
        var navStack = Application.Current.MainPage.Navigation?.NavigationStack;
        if (navStack is { Count: > 0 })
        {
            // Only a FlyoutPage at the bottom of the navigation stack is handled, and only when
            // its flyout is MenuLateralVista with the matching view model. Otherwise nothing is
            // reloaded.
            if (navStack[0] is FlyoutPage flyoutPage)
            {
                if (flyoutPage.Flyout is MenuLateralVista menuLateralVista)
                {
                    if (menuLateralVista.BindingContext is MenuLateralModeloVista menuLateralModeloVista)
                    {
                        await menuLateralModeloVista.CargarDatosMenuLateral();
                    }
                }
            }
        }
    }

    #endregion
}
