/*
 * Base ICommand that is always executable unless overridden; subclasses call OnCanExecuteChanged
 * so listeners query CanExecute again.
 */
using System;
using System.Windows.Input;

namespace Shared.Core.Infrastructure.Commands
{
    public abstract class CommandBase : ICommand
    {
        public event EventHandler? CanExecuteChanged;

        public virtual bool CanExecute(object? parameter) => true;
        public abstract void Execute(object? parameter);

        public void OnCanExecuteChanged() => this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
