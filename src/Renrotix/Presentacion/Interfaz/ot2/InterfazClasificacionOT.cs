/*
 * Groups work orders under a name using the same expand/collapse scheme: items sit in the base
 * collection while expanded and in OTsColapsadas while collapsed. Lista exposes whichever
 * collection is active, and its setter replaces that collection's contents. Expandir, reached
 * through CommandExpandir on the main thread, is what both toggles Expandido and moves the items.
 * Both collections report changes through one handler that re-raises the Expandido and NumeroOTs
 * notifications.
 */
using RenleZa.Nucleo.Elementos;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace RenleZa.Presentacion.Interfaz.ot2
{
    public class InterfazClasificacionOT : ObservableCollectionFast<InterfazOT>
    {
        /// <summary>
        /// Reading returns the active collection itself, not a copy, so edits made through it land
        /// in whichever side was active when it was read.
        /// </summary>
        public ObservableCollectionFast<InterfazOT>? Lista
        {
            get => Expandido ? this : OTsColapsadas;
            // Replaces the contents of the active side only; the inactive side keeps its items.
            set
            {
                if (Expandido)
                {
                    this.Clear();
                    AddRange(value);
                }
                else
                {
                    OTsColapsadas.Clear();
                    OTsColapsadas.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Builds a new Command on each read. The toggle is queued with BeginInvokeOnMainThread, so
        /// it runs after Execute has returned.
        /// </summary>
        public ICommand CommandExpandir
        {
            get => new Microsoft.Maui.Controls.Command(() =>
            {
                MainThread.BeginInvokeOnMainThread(() => Expandir());
            });
        }
        
        private string _Nombre;
        public string Nombre
        {
            get => _Nombre;
            set
            {
                _Nombre = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Nombre)));
            }
        }

        private bool _Expandido = true;
        public bool Expandido
        {
            get => _Expandido;
            // Assigning Expandido directly only switches which collection Lista and NumeroOTs read
            // and raises notifications. It moves no items; Expandir does that after setting it.
            set
            {
                _Expandido = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expandido)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NumeroOTs)));
            }
        }

        public int NumeroOTs
        {
            get => Expandido ? this.Count : OTsColapsadas.Count;
        }

        private readonly ObservableCollectionFast<InterfazOT> OTsColapsadas = new ObservableCollectionFast<InterfazOT>();

        /// <summary>
        /// expandido defaults to false, so a group built this way starts collapsed and empty.
        /// </summary>
        public InterfazClasificacionOT(string nombre, bool expandido = false)
        {
            _Nombre = nombre;
            _Expandido = expandido;
            // Both the visible collection and OTsColapsadas are observed, so changes to either
            // raise a count notification.
            CollectionChanged += ClasificacionOT_CollectionChanged;
            OTsColapsadas.CollectionChanged += ClasificacionOT_CollectionChanged;
        }

        /// <summary>
        /// A group that starts with the given orders: in the visible collection when expanded,
        /// otherwise held in the collapsed one.
        /// </summary>
        public InterfazClasificacionOT(string nombre, List<InterfazOT> listaOTs, bool expandido = false) : base(expandido ? listaOTs : new List<InterfazOT>())
        {
            // When collapsed, the base was constructed empty, so the orders go only into
            // OTsColapsadas, before the change handlers are attached.
            if (!expandido)
                OTsColapsadas.AddRange(listaOTs);
            _Nombre = nombre;
            _Expandido = expandido;
            CollectionChanged += ClasificacionOT_CollectionChanged;
            OTsColapsadas.CollectionChanged += ClasificacionOT_CollectionChanged;
        }

        private void ClasificacionOT_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expandido)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(NumeroOTs)));
        }

        /// <summary>
        /// Flips Expandido first, so its notifications go out, then moves every item to the side
        /// that is now active. For example, expanding with four collapsed orders adds four to the
        /// base and clears OTsColapsadas, and each step fires the change handler.
        /// </summary>
        private void Expandir()
        {
            Expandido = !Expandido;
            if (Expandido)
            {
                AddRange(OTsColapsadas);
                OTsColapsadas.Clear();
            }
            else
            {
                OTsColapsadas.AddRange(this);
                this.Clear();
            }
        }
    }
}
