/*
 * Groups documents under a name with an expand/collapse switch. While expanded the members live in
 * the base collection; while collapsed they are moved into the private ListaColapsada, so a list
 * bound to the group shows nothing. The Add, Remove, Clear, AddRange and Reset wrappers send each
 * call to whichever collection currently holds the items, and GetTotalItems and NumeroDocumentos
 * read from that same one. Toggling Expandido moves the items across through Expandir, and a
 * change to either collection re-raises the Expandido and NumeroDocumentos notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using RenleZa.Nucleo.Elementos;

namespace RenleZa.Presentacion.Interfaz.ot2
{
    public class InterfazClasificacionDocumento : ObservableCollectionFast<InterfazDocumento>
    {
        /// <summary>
        /// Returns a new list of the current members. For example, with three documents collapsed
        /// it reads ListaColapsada and returns three items even though the group itself has zero.
        /// </summary>
        public List<InterfazDocumento> GetTotalItems()
        {
            if (Expandido)
                return this.ToList();
            else
                return ListaColapsada.ToList();
        }

        public void Reset(IEnumerable<InterfazDocumento> range)
        {
            if (Expandido)
                base.Reset(range);
            else
                ListaColapsada.Reset(range);
        }

        /// <summary>
        /// Declared with new, so it hides the base method only when called through this type; a
        /// call made through an ObservableCollectionFast reference goes straight to the visible
        /// collection.
        /// </summary>
        public new void Add(InterfazDocumento item)
        {
            if (Expandido)
                base.Add(item);
            else
                ListaColapsada.Add(item);
        }

        public new void Remove(InterfazDocumento item)
        {
            if (Expandido)
                base.Remove(item);
            else
                ListaColapsada.Remove(item);
        }

        public new void Clear()
        {
            if (Expandido)
                base.Clear();
            else
                ListaColapsada.Clear();
        }

        public new void AddRange(IEnumerable<InterfazDocumento> range)
        {
            if (Expandido)
                base.AddRange(range);
            else
                ListaColapsada.AddRange(range);
        }

        /// <summary>
        /// A new Command is built on each read; executing it flips Expandido, and the setter moves
        /// the items.
        /// </summary>
        public ICommand CommandExpandir => new Microsoft.Maui.Controls.Command(() => { Expandido = !Expandido; });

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
            set
            {
                _Expandido = value;
                // The items are moved before the explicit notifications go out. Expandir runs on
                // every assignment, including one that repeats the current value; in that case the
                // collection it moves from is already empty because of the routing above.
                Expandir(value);
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expandido)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(NumeroDocumentos)));
            }
        }

        public int NumeroDocumentos
        {
            get => Expandido ? this.Count : ListaColapsada.Count;
        }

        private readonly ObservableCollectionFast<InterfazDocumento> ListaColapsada = new ObservableCollectionFast<InterfazDocumento>();

        /// <summary>
        /// When expanded, the initial list goes to the base constructor; otherwise it is passed to
        /// ListaColapsada and the base starts empty. _Expandido is set directly, so Expandir does
        /// not run here.
        /// </summary>
        public InterfazClasificacionDocumento(string nombre, List<InterfazDocumento> listaDocumentos, bool expandido = true) : base(expandido ? listaDocumentos : new List<InterfazDocumento>())
        {

            if (expandido)
                ListaColapsada = new ObservableCollectionFast<InterfazDocumento>();
            else
                ListaColapsada = new ObservableCollectionFast<InterfazDocumento>(listaDocumentos);
            _Nombre = nombre;
            _Expandido = expandido;
            // Handlers are attached after the initial fill, so the constructor's contents raise no
            // notifications.
            ListaColapsada.CollectionChanged += ClasificacionDocumento_CollectionChanged;
            CollectionChanged += ClasificacionDocumento_CollectionChanged;
        }

        private void ClasificacionDocumento_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Expandido)));
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(NumeroDocumentos)));
        }

        /// <summary>
        /// Moves every item in one direction, AddRange into the target and then Clear of the
        /// source, so the total is kept. For example, collapsing five documents leaves
        /// ListaColapsada with five and the base with zero.
        /// </summary>
        private void Expandir(bool expandir)
        {
            if (expandir)
            {
                base.AddRange(ListaColapsada);
                ListaColapsada.Clear();
            }
            else
            {
                ListaColapsada.AddRange(this);
                base.Clear();
            }
        }
    }
}
