/*
 * Observable collection that adds many items while raising one set of change notifications,
 * instead of one notification per item.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Renrotix.Nucleo.Elementos
{
    public class ObservableCollectionFast<T> : ObservableCollection<T>
    {
        public ObservableCollectionFast() : base() { }
        public ObservableCollectionFast(IEnumerable<T> collection) : base(collection) { }
        public ObservableCollectionFast(List<T> list) : base(list) { }
        /// <summary>
        /// Items go into the inner list, which raises no events. Count, Item[] and a single Reset
        /// are then raised, even when the range is empty.
        /// </summary>
        public void AddRange(IEnumerable<T> range)
        {
            foreach (var item in range)
                Items.Add(item);

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        public void Reset(IEnumerable<T> range)
        {
            // Clearing the inner list silently means the replacement raises one Reset from
            // AddRange rather than two.
            Items.Clear();
            AddRange(range);
        }
        protected override void ClearItems()
        {
            base.ClearItems();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
