/*
 * Backs a popup that edits an ordered list of sort fields, each with a field key, a display name
 * and an ascending flag. Construction loads the current list from the injected Get/Set holder into
 * an observable collection, and each change to that collection re-notifies which fields are still
 * available to pick. Aplicar writes the edited list back through Set and closes the popup;
 * CerrarPopup closes without writing.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using RenleZa.Nucleo.Elementos;
using RenleZa.Nucleo.Modelo.ot2;
using RenleZa.Nucleo.Utilidades;
using RenleZa.Presentacion.Vista.Elemento;
using RenleZa.Recursos.Diccionario;
using Microsoft.Maui.Controls;

namespace RenleZa.Presentacion.ModeloVista.ot2;

public class PopupOrdenModeloVista : BaseModeloVista
{
    private bool _BuscadorOTs;

    public bool BuscadorOTs
    {
        get => _BuscadorOTs;
        set => SetValue(ref _BuscadorOTs, value);
    }

    private ObservableCollection<OrdenListaOT>? _ListaOrdenacion;

    public ObservableCollection<OrdenListaOT>? ListaOrdenacion
    {
        get => _ListaOrdenacion;
        set => SetValue(ref _ListaOrdenacion, value);
    }

    /// <summary>
    /// Recomputed on every read from the static OrdenListaOT.ListaOrdenacion, minus any field whose
    /// Campo is already chosen. For example, with fields A, B, C and B chosen, it returns A and C.
    /// Once all three are chosen it returns none and, as a side effect, sets SeleccionarActivado to
    /// false.
    /// </summary>
    public List<OrdenListaOT>? ListaOrdenacionSeleccionables
    {
        get
        {
            var lista =
                OrdenListaOT.ListaOrdenacion.Where(orden => ListaOrdenacion?.ToList().Exists(orden2 => orden.Campo == orden2.Campo) != true)
                    .Select(orden => orden.Copia());
            SeleccionarActivado = lista != null && lista.Count() > 0;
            return lista?.ToList();
        }
    }

    private OrdenListaOT? _OrdenacionSeleccionada;

    /// <summary>
    /// A non-null value is appended at once by AnadirOrden on a thread-pool task. AnadirOrden then
    /// resets this to null, which skips the add branch.
    /// </summary>
    public OrdenListaOT? OrdenacionSeleccionada
    {
        get => _OrdenacionSeleccionada;
        set
        {
            SetValue(ref _OrdenacionSeleccionada, value);

            if (_OrdenacionSeleccionada != null)
            {
                Task.Run(() => { AnadirOrden(); });
            }
        }
    }

    /// <summary>
    /// Read once in CargarOrdenacion and written only by Aplicar.
    /// </summary>
    private readonly Interfaz<List<OrdenListaOT>>? Ordenacion;

    private bool _OrdenASC = true;

    public bool OrdenASC
    {
        get => _OrdenASC;
        set => SetValue(ref _OrdenASC, value);
    }

    private bool _SeleccionarActivado = true;

    public bool SeleccionarActivado
    {
        get => _SeleccionarActivado;
        set => SetValue(ref _SeleccionarActivado, value);
    }

    public ICommand? CommandEliminarTodo => new Command(EliminarTodo);
    public ICommand? CommandEliminarOrden => new Command<OrdenListaOT>(EliminarOrden);
    public ICommand? CommandCambiarOrdenASC => new Command(CambiarOrdenASC);
    public ICommand? CommandAnadirOrden => new Command(AnadirOrden);
    public ICommand? CommandAplicar => new Command(Aplicar);
    public ICommand? CommandCerrarPopup => new Command(CerrarPopup);

    public PopupOrdenModeloVista(bool buscadorOTs, Interfaz<List<OrdenListaOT>> ordenacion)
    {
        BuscadorOTs = buscadorOTs;
        Ordenacion = ordenacion;

        // Not awaited, so ListaOrdenacion stays null until the base load finishes.
        LoadDataAsync();
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnResume()
    {
        base.OnResume();
    }

    public override void OnDisappearing()
    {
        base.OnDisappearing();
    }

    public override async Task LoadDataAsync()
    {
        await base.LoadDataAsync();
        CargarOrdenacion();
    }

    private void EliminarTodo()
    {
        // Clear raises CollectionChanged, so every field becomes selectable again.
        ListaOrdenacion!.Clear();

        OrdenacionSeleccionada = null;
    }

    private void EliminarOrden(OrdenListaOT orden)
    {
        ListaOrdenacion!.Remove(orden);

        //Reordenar para actualizar la lista de disponibles
        var lista = ListaOrdenacion.ToList();
        ListaOrdenacion.Clear();

        foreach (var l in lista)
        {
            ListaOrdenacion.Add(l);
        }
    }

    private void CambiarOrdenASC()
    {
        OrdenASC = !OrdenASC;
    }

    private void AnadirOrden()
    {
        if (OrdenacionSeleccionada?.Campo != null)
        {
            // The direction is the OrdenASC toggle at the moment of adding, not a value from the
            // picked item.
            ListaOrdenacion!.Add(new OrdenListaOT(OrdenacionSeleccionada.Campo, OrdenacionSeleccionada.Nombre, OrdenASC));

            OrdenacionSeleccionada = null;
        }
    }

    private void Aplicar()
    {
        // Repeated taps are ignored until EnableClick in the finally block re-opens the gate.
        if (DisableClick())
        {
            try
            {
                // Saving comes before PopPopup, so if Set throws, the popup stays open and the
                // error is shown as a toast.
                GuardarOrdenacion();

                BasePopup.PopPopup();
            }
            catch (Exception ex)
            {
                Log.e("Error al aplicar PopupOrdenModeloVista.", ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    private void CerrarPopup()
    {
        if (DisableClick())
        {
            try
            {
                // No GuardarOrdenacion here, so edits are discarded.
                BasePopup.PopPopup();
            }
            catch (Exception ex)
            {
                Log.e("Error al cerrar el Popup.", ex);
                UtilidadesDialogos.Toast(Traductor.Traducir("general.errorInterno"));
            }
            finally
            {
                EnableClick();
            }
        }
    }

    private void CargarOrdenacion()
    {
        var lista = Ordenacion!.Get().Select(orden => orden.Copia());
        var nuevaLista = new ObservableCollection<OrdenListaOT>(lista);
        ListaOrdenacion = nuevaLista;

        // The handler goes on the new collection because ListaOrdenacion is replaced here. Every
        // add, remove or clear then refreshes the selectable list and SeleccionarActivado.
        nuevaLista.CollectionChanged += (sender, e) => { OnPropertyChanged(nameof(ListaOrdenacionSeleccionables)); };
    }

    private void GuardarOrdenacion()
    {
        var lista = ListaOrdenacion?.ToList();
        // Passes null to Set if ListaOrdenacion was never loaded.
        Ordenacion!.Set(lista);
    }
}
