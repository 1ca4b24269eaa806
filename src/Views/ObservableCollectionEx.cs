using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Dchecker.Views
{
    /// <summary>
    /// An ObservableCollection whose changes can be batched: changes made through the object that
    /// DelayNotifications returns raise nothing until it is disposed, and then one Reset.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>, IDisposable
    {
        private bool _delayed;
        private bool _changed;

        /// <summary>
        /// Holds back the notifications until Dispose; use it in a using block.
        /// </summary>
        public ObservableCollectionEx<T> DelayNotifications()
        {
            _delayed = true;
            return this;
        }

        /// <summary>
        /// Ends the batch; if anything changed in it, raises Count, Item[] and one Reset.
        /// </summary>
        public void Dispose()
        {
            _delayed = false;
            if (!_changed)
            {
                return;
            }
            _changed = false;
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            _changed |= _delayed;
            if (!_delayed)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_delayed)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
