/*
 * Adapts synchronous delegates to a command, with a predicate deciding availability; the typed
 * overloads skip the object cast, and the non-generic form always allows execution unless given a
 * predicate.
 */
using System;
using System.Runtime.InteropServices;

namespace Shared.Core.Infrastructure.Commands
{
    public class RelayCommand<TModel> : CommandBase, ICommand<TModel>
    {
        private readonly Action<TModel> execute;
        private readonly Predicate<TModel> predicate;

        public RelayCommand(Action<TModel> execute) : this(execute, _ => true)
        {
        }

        public RelayCommand(Action<TModel> execute, Predicate<TModel> predicate)
        {
            // Both delegates are required; a null throws ArgumentNullException at construction
            // rather than on first use.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
        }

        /// <summary>
        /// The object parameter is cast to TModel, so a parameter of another type throws
        /// InvalidCastException.
        /// </summary>
        public override bool CanExecute(object? parameter) => this.predicate((TModel)parameter);

        public bool CanExecute(TModel? parameter) => this.predicate(parameter);

        public override void Execute(object? parameter) => this.execute((TModel)parameter);

        public void Execute(TModel? parameter) => this.execute(parameter);
    }

    [ComVisible(false)]
    public sealed class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action execute) : base(o => execute(), parameter => true)
        {
        }

        public RelayCommand(Action<object?> execute) : base(execute, parameter => true)
        {
        }

        public RelayCommand(Action<object?> execute, Predicate<object?> predicate) : base(execute, predicate)
        {
        }
    }
}
