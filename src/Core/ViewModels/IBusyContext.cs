/*
 * Tracks a busy state and its message. SetBusy returns a disposable scope, and change events
 * report each update.
 */
using System;
using System.ComponentModel;

namespace Shared.Core.ViewModels 
{
    public interface IBusyContext : INotifyPropertyChanged
    {
        bool IsBusy { get; }
        string Message { get; }
        IBusyScope SetBusy(string message = null);
        event EventHandler IsBusyChanged;
    }
}
