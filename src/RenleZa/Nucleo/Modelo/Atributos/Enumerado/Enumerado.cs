/*
 * Holds a bindable choice from a list of enumerated options. The selection is stored as an id in
 * _IdValor and must match an entry of the ordered option list, and Valor resolves that id back to
 * the entry. Setting ListaValores clears the selection, so an id set before the list either throws
 * or is lost. When Obligatorio is false the list gets a leading blank placeholder with id -1, so
 * Obligatorio must be set before the list is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RenleZa.Nucleo.Modelo.Atributos.Enumerado
{
    public class Enumerado : INotifyPropertyChanged
    {
        private long? _IdValor;
        public bool Obligatorio { get; set; }
        private List<ValorEnumerado> _ListaValores;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Id del valor enumerado seleccionado.
        /// </summary>
        public long? IdValor
        {
            get => _IdValor;
            set
            {
                // A non-null id is accepted only if some list entry has an equal Id; with no list,
                // every non-null id throws. Null always clears the selection.
                if (value != null && !(_ListaValores?.Exists(v => value.Equals(v?.Id)) ?? false))
                {
                    throw new ArgumentException("Valor enumerado no encontrado en la lista de valores.");
                }
                _IdValor = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(Valor)); // Notifica que el valor seleccionado ha cambiado
            }
        }

        /// <summary>
        /// ValorEnumerado seleccionado.
        /// </summary>
        public ValorEnumerado Valor
        {
            get => _ListaValores?.FirstOrDefault(v => v.Id?.Equals(_IdValor) == true);
            set
            {
                // A value whose Id is null skips the check and clears the selection, just as null
                // does.
                if (value != null && value.Id != null && !(_ListaValores?.Exists(v => value.Id.Equals(v?.Id)) ?? false))
                {
                    throw new ArgumentException("Valor enumerado no encontrado en la lista de valores.");
                }
                _IdValor = value?.Id;
                OnPropertyChanged(nameof(IdValor));
                OnPropertyChanged(nameof(Valor));
            }
        }

        /// <summary>
        /// Lista de esos valores posibles
        /// </summary>
        public List<ValorEnumerado> ListaValores
        {
            get => _ListaValores;
            set
            {
                List<ValorEnumerado> lista = null;

                if (value != null)
                {
                    lista = new List<ValorEnumerado>();
                    if (!Obligatorio)
                    {
                        lista.Add(ValorEnumerado.OpcicioNull);
                    }

                    // After the placeholder, options sort by Orden and then by Id; for example,
                    // Orden values 2, 1 become 1, 2, and a null Orden sorts first.
                    lista.AddRange(value.OrderBy(x => x.Orden).ThenBy(x => x.Id).ToList());
                }


                // primero limpiar el valor seleccionad
                Valor = null;

                // despues asignar la lista
                _ListaValores = lista;
                OnPropertyChanged(nameof(IdValor));
                OnPropertyChanged(nameof(Valor));
                OnPropertyChanged(nameof(ListaValores));
            }

        }

        public Enumerado() { }

        /// <summary>
        /// Sets Obligatorio before the list so the placeholder is decided correctly, then the list
        /// before the id so the id can be validated against it.
        /// </summary>
        public Enumerado(long? valor, List<ValorEnumerado> listaValores, bool obligatorio = false)
        {
            Obligatorio = obligatorio;
            ListaValores = listaValores;
            IdValor = valor;
        }

        public Enumerado(List<ValorEnumerado> listaValores, bool obligatorio = false)
        {
            Obligatorio = obligatorio;
            ListaValores = listaValores;
        }

    }
}
