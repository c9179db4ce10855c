// Stands in for the Android host: what the phone's screen would show, read from the app's element tree as
// text, and the elements a tap, a typed text or a choice can reach.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui;

namespace Anfitrion;

/// <summary>Something on screen the user can reach: tap it, type into it or choose in it.</summary>
public sealed class Objetivo
{
    public string Tipo { get; init; }
    public IReadOnlyList<string> Nombres { get; init; }
    public Element Elemento { get; init; }
    /// <summary>0 page, 1 side menu, 2 popup.</summary>
    public int Capa { get; init; }
    public Action Pulsar { get; init; }
    public Action<string> Escribir { get; init; }
    public Func<string, bool> Elegir { get; init; }
    public bool Activo => Elemento is not VisualElement v || (v.IsEnabled && v is not InputView { IsReadOnly: true });
}

public sealed class LectorPantalla
{
    static readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> vistasElementos = new();
    static readonly MethodInfo enviarToque = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
    static readonly MethodInfo grupoLista = typeof(TemplatedItemsList<ItemsView<Cell>, Cell>).GetMethod("GetGroup", BindingFlags.Instance | BindingFlags.NonPublic, [typeof(int)]);

    readonly List<string> lineas = [];
    readonly List<Objetivo> objetivos = [];
    List<string> textos;
    int sangria, capa;

    public IReadOnlyList<Objetivo> Objetivos => objetivos;
    public string Contenido => string.Join(Environment.NewLine, lineas);
    public List<Page> Cadena { get; } = [];
    public Page Pagina { get; private set; }

    /// <summary>The page shown: the top modal page, or the window's page, followed down navigation, flyout and tabs.</summary>
    public static Page Visible(Page pagina, List<Page> cadena = null)
    {
        cadena?.Add(pagina);
        return pagina switch
        {
            NavigationPage n when n.CurrentPage != null => Visible(n.CurrentPage, cadena),
            FlyoutPage f when f.Detail != null => Visible(f.Detail, cadena),
            TabbedPage t when t.CurrentPage != null => Visible(t.CurrentPage, cadena),
            Shell s when s.CurrentPage != null => Visible(s.CurrentPage, cadena),
            _ => pagina
        };
    }

    public static Page Raiz(Window ventana) => ventana.Navigation.ModalStack.LastOrDefault() ?? ventana.Page;

    public void Leer(Window ventana)
    {
        var raiz = Raiz(ventana);
        if (raiz == null)
        {
            Linea("(pantalla vacía)");
            return;
        }
        Pagina = Visible(raiz, Cadena);
        foreach (var pagina in Cadena)
            Dialogos.MarcarMostrada(pagina);
        Linea($"== {Cadena.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrWhiteSpace(t)) ?? Pagina.GetType().Name} ==");

        foreach (var pestanas in Cadena.OfType<TabbedPage>())
        {
            var partes = pestanas.Children.Select(hijo =>
            {
                string nombre = hijo.Title ?? hijo.GetType().Name;
                Anadir("pestaña", hijo, [nombre], () => pestanas.CurrentPage = hijo);
                return hijo == pestanas.CurrentPage ? $"[*{nombre}*]" : $"[{nombre}]";
            });
            Linea("pestañas: " + string.Join(" ", partes.ToList()));
        }

        var barra = Cadena.SelectMany(p => p.ToolbarItems).ToList();
        if (barra.Count > 0)
        {
            var partes = barra.Select(item =>
            {
                string nombre = Primero(item.Text, Fuente(item.IconImageSource), item.StyleId, item.AutomationId) ?? "botón";
                Anadir("barra", item, [item.Text, Fuente(item.IconImageSource), item.StyleId, item.AutomationId],
                    () => ((IMenuItemController)item).Activate());
                return $"[{nombre}]" + (item.IsEnabled ? "" : "(desactivado)");
            });
            Linea("barra: " + string.Join(" ", partes.ToList()));
        }

        Vista(Pagina);

        foreach (var flyout in Cadena.OfType<FlyoutPage>().Where(f => f.IsPresented && f.Flyout != null))
        {
            capa = 1;
            Linea("-- menú lateral (abierto) --");
            Vista(flyout.Flyout);
        }
        capa = 0;
    }

    /// <summary>Reads an open popup, on top of the page.</summary>
    public void LeerPopup(Element contenido)
    {
        capa = 2;
        Linea("-- ventana emergente --");
        if (contenido != null)
            Vista(contenido);
        capa = 0;
    }

    public void Linea(string texto) => lineas.Add(new string(' ', sangria * 2) + texto);

    void Anadir(string tipo, Element elemento, IEnumerable<string> nombres, Action pulsar = null, Action<string> escribir = null, Func<string, bool> elegir = null) =>
        objetivos.Add(new Objetivo
        {
            Tipo = tipo, Elemento = elemento, Capa = capa, Pulsar = pulsar, Escribir = escribir, Elegir = elegir,
            Nombres = nombres.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).Distinct().ToList()
        });

    void Texto(string texto)
    {
        if (!string.IsNullOrWhiteSpace(texto))
            textos?.Add(texto.Trim());
    }

    void Vista(Element elemento)
    {
        if (elemento is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0))
            return;
        string desactivado = elemento is VisualElement { IsEnabled: false } ? " (desactivado)" : "";
        switch (elemento)
        {
            case Label etiqueta:
                string texto = Una(etiqueta.Text ?? etiqueta.FormattedText?.ToString());
                if (string.IsNullOrWhiteSpace(texto))
                    return;
                Texto(texto);
                if (Tocable(etiqueta))
                {
                    Anadir("enlace", etiqueta, [texto, etiqueta.StyleId, etiqueta.AutomationId], () => Tocar(etiqueta));
                    Linea($"[{texto}]{desactivado}");
                }
                else
                    Linea(texto);
                return;
            case Button boton:
                Texto(boton.Text);
                Boton(boton, "", boton.Text, Fuente(boton.ImageSource), boton.StyleId, boton.AutomationId);
                return;
            case ImageButton botonImagen:
                Boton(botonImagen, "imagen: ", Fuente(botonImagen.Source), botonImagen.StyleId, botonImagen.AutomationId);
                return;
            case Image imagen:
                string[] nombresImagen = [Fuente(imagen.Source), imagen.StyleId, imagen.AutomationId];
                if (Tocable(imagen))
                {
                    Anadir("imagen", imagen, [.. nombresImagen, Primero(nombresImagen) ?? "imagen"], () => Tocar(imagen));
                    Linea($"[imagen: {Primero(nombresImagen) ?? "imagen"}]{desactivado}");
                }
                return;
            case InputView campo:
                Control("campo", campo, campo.Placeholder, $"\"{(campo is Entry { IsPassword: true } ? new string('*', campo.Text?.Length ?? 0) : Una(campo.Text))}\"",
                    escribir: t => Enfocado(campo, () => campo.Text = t));
                return;
            case Picker selector:
                var opciones = selector.Items.ToList();
                string elegido = selector.SelectedIndex >= 0 && selector.SelectedIndex < opciones.Count ? opciones[selector.SelectedIndex] : "";
                Texto(elegido);
                Control("selector", selector, selector.Title, $"\"{elegido}\"  (opciones: {string.Join(" | ", opciones.Take(12))}{(opciones.Count > 12 ? " ..." : "")})",
                    elegir: opcion =>
                    {
                        int indice = Coincidencia(opciones, opcion);
                        if (indice >= 0)
                            Enfocado(selector, () => selector.SelectedIndex = indice);
                        return indice >= 0;
                    });
                return;
            case DatePicker fecha:
                Control("fecha", fecha, null, $"{fecha.Date:dd/MM/yyyy}",
                    escribir: t => Enfocado(fecha, () => fecha.Date = DateTime.Parse(t, CultureInfo.GetCultureInfo("es-ES"))));
                return;
            case TimePicker hora:
                Control("hora", hora, null, $"{hora.Time:hh\\:mm}", escribir: t => Enfocado(hora, () => hora.Time = TimeSpan.Parse(t, CultureInfo.InvariantCulture)));
                return;
            case Switch interruptor:
                Control("interruptor", interruptor, null, interruptor.IsToggled ? "sí" : "no", () => interruptor.IsToggled = !interruptor.IsToggled);
                return;
            case CheckBox casilla:
                Control("casilla", casilla, null, casilla.IsChecked ? "sí" : "no", () => casilla.IsChecked = !casilla.IsChecked);
                return;
            case ActivityIndicator indicador:
                if (indicador.IsRunning)
                    Linea("(cargando...)");
                return;
            case WebView web:
                Anadir("web", web, ["web", web.StyleId, web.AutomationId]);
                Linea($"(web: {(web.Source as UrlWebViewSource)?.Url ?? "contenido"}; escriba navegar <dirección>)");
                return;
            case ListView lista:
                Lista(lista);
                return;
            case ItemsView elementos:
                Elementos(elementos);
                return;
            case RefreshView refresco:
                Anadir("refrescar", refresco, ["lista"], () => refresco.IsRefreshing = true);
                break;
        }
        if (Complementos.EsCamara(elemento))
        {
            Anadir("cámara", elemento, ["cámara", "camara", elemento.StyleId]);
            Linea("(cámara leyendo códigos: escriba qr <código>)");
            return;
        }
        if (elemento is View zona && elemento is not Layout { Children.Count: 0 } && Tocable(zona))
        {
            var previos = textos;
            textos = [];
            int inicio = lineas.Count;
            Hijos(elemento);
            // A zone that shows only a picture is named by it.
            if (lineas.Count == inicio && PrimeraImagen(zona) is Image imagen)
            {
                string nombreImagen = Primero(Fuente(imagen.Source), imagen.StyleId, imagen.AutomationId) ?? "imagen";
                Texto(nombreImagen);
                Linea(nombreImagen == "imagen" ? "imagen" : $"imagen: {nombreImagen}");
            }
            if (lineas.Count > inicio)
                lineas[inicio] = $"{new string(' ', sangria * 2)}[» {lineas[inicio].TrimStart()}]";
            Anadir("zona", zona, textos.Prepend(zona.AutomationId).Prepend(zona.StyleId), () => Tocar(zona));
            previos?.AddRange(textos);
            textos = previos;
            return;
        }
        Hijos(elemento);
    }

    /// <summary>The first visible image inside the element (itself included).</summary>
    static Image PrimeraImagen(Element elemento) => elemento switch
    {
        VisualElement { IsVisible: false } or VisualElement { Opacity: <= 0 } => null,
        Image imagen => imagen,
        _ => ((IVisualTreeElement)elemento).GetVisualChildren().OfType<Element>().Select(PrimeraImagen).FirstOrDefault(i => i != null)
    };

    void Hijos(Element elemento)
    {
        foreach (var hijo in ((IVisualTreeElement)elemento).GetVisualChildren().OfType<Element>().ToList())
            Vista(hijo);
    }

    void Lista(ListView lista)
    {
        if (lista.IsPullToRefreshEnabled)
            Anadir("refrescar", lista, ["lista", lista.StyleId], () => lista.BeginRefresh());
        if (lista.Header is View cabecera)
            Vista(cabecera);
        Linea(lista.IsRefreshing ? "lista (actualizando):" : "lista:");
        sangria++;
        var celdas = lista.TemplatedItems;
        int numero = 0;
        if (lista.IsGroupingEnabled)
            for (int g = 0; g < celdas.Count; g++)
            {
                var grupo = (TemplatedItemsList<ItemsView<Cell>, Cell>)grupoLista.Invoke(celdas, [g]);
                if (grupo.HeaderContent != null)
                    Fila(grupo.HeaderContent, "#", null, ref numero, false);
                for (int i = 0; i < grupo.Count; i++)
                {
                    var celda = grupo[i];
                    int indiceGrupo = g, indice = i;
                    Fila(celda, "-", () => lista.NotifyRowTapped(indiceGrupo, indice, celda), ref numero, true);
                }
            }
        else
            for (int i = 0; i < celdas.Count; i++)
            {
                var celda = celdas[i];
                int indice = i;
                Fila(celda, "-", () => lista.NotifyRowTapped(indice, celda), ref numero, true);
            }
        if (numero == 0)
            Linea("(vacía)");
        sangria--;
        if (lista.Footer is View pie)
            Vista(pie);
    }

    void Elementos(ItemsView vista)
    {
        var elementos = vista.ItemsSource?.Cast<object>().ToList() ?? [];
        var agrupada = vista as GroupableItemsView;
        Linea(vista is CarouselView ? "carrusel:" : "lista:");
        sangria++;
        int numero = 0;
        // Every item gets its view at once, and the view is kept for as long as the items view
        // lives. An Android CollectionView creates views only for items scrolled into sight and
        // recycles them.
        var cache = vistasElementos.GetOrCreateValue(vista);
        void Uno(object elemento, DataTemplate plantilla, string marca, bool fila)
        {
            if (!cache.TryGetValue(elemento, out var celda))
            {
                var elegida = plantilla is DataTemplateSelector selector ? selector.SelectTemplate(elemento, vista) : plantilla;
                var contenido = elegida?.CreateContent();
                celda = contenido as View ?? (contenido as ViewCell)?.View ?? new Label { Text = elemento?.ToString() };
                celda.BindingContext = elemento;
                celda.Parent = vista;
                cache[elemento] = celda;
            }
            Action pulsar = null;
            if (fila && vista is CarouselView carrusel)
                pulsar = () => carrusel.CurrentItem = elemento;
            else if (fila && vista is SelectableItemsView seleccionable && seleccionable.SelectionMode != SelectionMode.None)
                pulsar = () =>
                {
                    // In multiple selection the item is only added. A row that is already selected
                    // is not deselected, as a tap on the device would do.
                    if (seleccionable.SelectionMode == SelectionMode.Multiple)
                        seleccionable.SelectedItems.Add(elemento);
                    else
                    {
                        // Clearing first means a tap that moves the selection raises two
                        // SelectionChanged events, the first with no item, where a tap on the
                        // device raises one.
                        seleccionable.SelectedItem = null;
                        seleccionable.SelectedItem = elemento;
                    }
                };
            else if (fila && Tocable(celda))
                pulsar = () => Tocar(celda);
            Fila(celda, marca, pulsar, ref numero, fila);
        }
        foreach (var elemento in elementos)
        {
            if (agrupada is { IsGrouped: true } && elemento is IEnumerable grupo)
            {
                if (agrupada.GroupHeaderTemplate != null)
                    Uno(elemento, agrupada.GroupHeaderTemplate, "#", false);
                foreach (var hijo in grupo)
                    Uno(hijo, vista.ItemTemplate, "-", true);
            }
            else
                Uno(elemento, vista.ItemTemplate, "-", true);
        }
        if (elementos.Count == 0)
        {
            if (vista.EmptyView is View vacia)
                Vista(vacia);
            else
                Linea(vista.EmptyView?.ToString() ?? "(vacía)");
        }
        sangria--;
    }

    /// <summary>One list row: its texts joined on one line, reachable by them or as "fila N".</summary>
    void Fila(object celda, string marca, Action pulsar, ref int numero, bool fila)
    {
        var previos = textos;
        textos = [];
        int inicio = lineas.Count;
        sangria++;
        switch (celda)
        {
            case ViewCell vista when vista.View != null:
                Vista(vista.View);
                break;
            case TextCell texto:
                Linea(texto.Text ?? "");
                Texto(texto.Text);
                if (!string.IsNullOrWhiteSpace(texto.Detail))
                    Linea(texto.Detail);
                Texto(texto.Detail);
                break;
            case View vista:
                Vista(vista);
                break;
        }
        sangria--;
        var partes = lineas.Skip(inicio).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
        lineas.RemoveRange(inicio, lineas.Count - inicio);
        if (fila)
        {
            numero++;
            Anadir("fila", celda as Element, textos.Append($"fila {numero}"), pulsar);
        }
        Linea($"{marca} {string.Join(" | ", partes)}");
        previos?.AddRange(textos);
        textos = previos;
    }

    void Boton(VisualElement boton, string prefijo, params string[] nombres)
    {
        var control = (IButtonController)boton;
        Anadir("botón", boton, nombres, () =>
        {
            control.SendPressed();
            control.SendReleased();
            control.SendClicked();
        });
        Linea($"[{prefijo}{Una(Primero(nombres) ?? "botón")}]{(boton.IsEnabled ? "" : " (desactivado)")}");
    }

    /// <summary>A field, selector or switch: named by its own text (placeholder, title) or the label beside it, x:Name, AutomationId.</summary>
    void Control(string clase, View vista, string propio, string valor, Action pulsar = null, Action<string> escribir = null, Func<string, bool> elegir = null)
    {
        var nombres = new[] { propio, string.IsNullOrWhiteSpace(propio) ? EtiquetaVecina(vista, pulsar != null) : null, vista.StyleId, vista.AutomationId }
            .Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()).Distinct().ToList();
        Anadir(pulsar != null ? "interruptor" : escribir != null ? "campo" : "selector", vista, nombres, pulsar, escribir, elegir);
        string etiqueta = nombres.Count == 0 ? "(sin nombre)" : $"«{nombres[0]}»" + (nombres.Count > 1 ? $" ({string.Join(", ", nombres.Skip(1))})" : "");
        string estado = vista is InputView { IsReadOnly: true } ? " (solo lectura)" : vista.IsEnabled ? "" : " (desactivado)";
        Linea($"{clase} {etiqueta} = {valor}{estado}");
    }

    /// <summary>The text of the label just before (or after, for switches) the element in its layout, else before the layout that holds it.</summary>
    static string EtiquetaVecina(View vista, bool despues, bool arriba = true)
    {
        if (vista.Parent is not Layout layout)
            return null;
        int indice = layout.Children.IndexOf(vista);
        var candidatos = new List<int> { indice - 1 };
        if (despues)
            candidatos.Insert(0, indice + 1);
        foreach (int i in candidatos)
            if (i >= 0 && i < layout.Count && layout[i] is Label { IsVisible: true } etiqueta && !string.IsNullOrWhiteSpace(etiqueta.Text))
                return Una(etiqueta.Text);
        return arriba ? EtiquetaVecina(layout, false, false) : null;
    }

    /// <summary>Runs a change as the user makes it: focus in, change, focus out.</summary>
    static void Enfocado(VisualElement elemento, Action cambio)
    {
        ((IView)elemento).IsFocused = true;
        try { cambio(); }
        finally { ((IView)elemento).IsFocused = false; }
    }

    /// <summary>A view reacts to a touch through its tap gesture recognizers (behaviours that make views tappable add one).</summary>
    public static bool Tocable(View vista) => vista.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    public static void Tocar(View vista)
    {
        // One tap fires every tap recognizer, whatever its NumberOfTapsRequired or Buttons, and
        // InputTransparent is not checked. On a device, a double-tap recognizer needs two taps and
        // an input-transparent view gets no touch.
        foreach (var toque in vista.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            enviarToque.Invoke(toque, [vista, null]);
    }

    static string Fuente(ImageSource fuente) => fuente switch
    {
        FileImageSource archivo => Path.GetFileNameWithoutExtension(archivo.File),
        UriImageSource uri => uri.Uri?.ToString(),
        FontImageSource letra => letra.Glyph,
        _ => null
    };

    static string Primero(params string[] textos) => textos.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));

    static string Una(string texto) => texto == null ? null : string.Join(" / ", texto.Split('\n', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries));

    public static string Normal(string texto)
    {
        var limpio = new StringBuilder();
        foreach (char c in (texto ?? "").Normalize(NormalizationForm.FormD))
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                limpio.Append(char.ToLowerInvariant(c));
        return string.Join(" ", limpio.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>Index of the text that matches best (whole, then start, then part), or -1.</summary>
    public static int Coincidencia(IList<string> textos, string buscado)
    {
        string b = Normal(buscado);
        if (b.Length == 0)
            return -1;
        var normales = textos.Select(Normal).ToList();
        foreach (Func<string, bool> regla in new Func<string, bool>[] { t => t == b, t => t.StartsWith(b), t => t.Contains(b) })
        {
            int indice = normales.FindIndex(t => regla(t));
            if (indice >= 0)
                return indice;
        }
        return -1;
    }

    /// <summary>The reachable element that best matches the name: top layer first, own texts before list rows.</summary>
    public Objetivo Buscar(string nombre, Func<Objetivo, bool> filtro)
    {
        string b = Normal(nombre);
        if (b.Length == 0)
            return null;
        int capaAlta = objetivos.Count == 0 ? 0 : objetivos.Max(o => o.Capa);
        var candidatos = objetivos.Where(filtro).Where(o => capaAlta < 2 || o.Capa == 2)
            .OrderByDescending(o => o.Capa).ThenBy(o => o.Tipo is "fila" or "zona" ? 1 : 0).ThenBy(o => o.Tipo == "interruptor" ? 1 : 0).ToList();
        foreach (Func<string, bool> regla in new Func<string, bool>[] { t => t == b, t => t.StartsWith(b), t => t.Contains(b) })
        {
            var hallado = candidatos.FirstOrDefault(o => o.Nombres.Select(Normal).Any(regla));
            if (hallado != null)
                return hallado;
        }
        return null;
    }
}
