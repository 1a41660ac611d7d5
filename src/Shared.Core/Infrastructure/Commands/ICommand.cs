using System.Windows.Input;

namespace Shared.Core.Infrastructure.Commands
{
    /// <summary>
    ///     A specialized version of <see cref="ICommand" /> whose <see cref="ICommand.Execute(object)" /> method accepts a specific
    ///     type of object as a parameter.
    /// </summary>
    /// <typeparam name="T">The type of the argument passed to the command.</typeparam>
    public interface ICommand<T> : ICommand
    {
        /// <summary>
        ///     Determines whether the command can execute on a specific object.
        /// </summary>
        /// <param name="parameter">The object to use to determine whether the command can execute.</param>
        new bool CanExecute(T parameter);

        /// <summary>
        ///     Defines the method to be called when the command is invoked.
        /// </summary>
        /// <param name="parameter">The data used by the command.</param>
        /// <remarks>
        ///     This method will be called by the <see cref="ICommand" />
        ///     interface methods after casting the object to T.
        /// </remarks>
        new void Execute(T parameter);
    }
}
