// Stand-in for the Livet MVVM library (not served by any registry here): only the members the
// program calls, written from its callers. Each does its real work: raise the event, marshal to
// the dispatcher, run the action.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using Livet.Messaging;

namespace Livet
{
    public static class DispatcherHelper
    {
        public static Dispatcher UIDispatcher { get; set; }
    }

    public class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ViewModel : NotificationObject, IDisposable
    {
        public InteractionMessenger Messenger { get; } = new InteractionMessenger();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>Collection whose changes run on the given dispatcher (directly when there is none).</summary>
    public class DispatcherCollection<T> : ObservableCollection<T>
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherCollection(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        private void run(Action action)
        {
            if (_dispatcher == null || _dispatcher.CheckAccess()) action();
            else _dispatcher.Invoke(action);
        }

        protected override void InsertItem(int index, T item) => run(() => base.InsertItem(index, item));
        protected override void RemoveItem(int index) => run(() => base.RemoveItem(index));
        protected override void SetItem(int index, T item) => run(() => base.SetItem(index, item));
        protected override void MoveItem(int oldIndex, int newIndex) => run(() => base.MoveItem(oldIndex, newIndex));
        protected override void ClearItems() => run(() => base.ClearItems());
    }
}

namespace Livet.Messaging
{
    public class InteractionMessage
    {
        public InteractionMessage(string messageKey)
        {
            MessageKey = messageKey;
        }

        public string MessageKey { get; }
    }

    /// <summary>Hands a view model's message to the view that listens on Raised.</summary>
    public class InteractionMessenger
    {
        public event EventHandler<InteractionMessage> Raised;

        public void Raise(InteractionMessage message)
        {
            Raised?.Invoke(this, message);
        }
    }
}

namespace Livet.Messaging.Windows
{
    public class WindowActionMessage : InteractionMessage
    {
        public WindowActionMessage(string messageKey) : base(messageKey) { }
    }
}

namespace Livet.Commands
{
    public class ViewModelCommand : ICommand
    {
        private readonly Action _execute;

        public ViewModelCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
