/*
 * Extends ObservableCollection with bulk operations that add many items but raise change
 * notifications only once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace RenleZa.Nucleo.Elementos
{
    public class ObservableCollectionFast<T> : ObservableCollection<T>
    {
        public ObservableCollectionFast() : base() { }
        public ObservableCollectionFast(IEnumerable<T> collection) : base(collection) { }
        public ObservableCollectionFast(List<T> list) : base(list) { }

        /// <summary>
        /// Items are added straight to the inner list, which skips the per-item events. Count, the
        /// indexer and a single Reset are then raised, so adding three items gives one
        /// CollectionChanged instead of three. An empty range still raises all three notifications.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            foreach (T item in range)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Reset(IEnumerable<T> range)
        {
            // The list is cleared without notification, because the Reset raised by AddRange
            // covers both the clear and the add.
            Items.Clear();
            AddRange(range);
        }
    }
}
