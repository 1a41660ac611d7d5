using System.Windows.Input;

namespace Shared.Core.Infrastructure.Commands
{
    public static class CommandExtensions
    {
        /// <summary>
        /// Execute command if CanExecute returns true
        /// </summary>
        /// <param name="command">Command</param>
        /// <param name="parameter">Optional command parameter</param>
        /// <returns>True if command executed, otherwise false</returns>
        public static bool TryExecute(this ICommand command, object? parameter = null)
        {
            // A null command returns false. The result tells only whether Execute was called, not
            // whether it succeeded.
            if (command is not null && command.CanExecute(parameter))
            {
                command?.Execute(parameter);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Execute command if CanExecute returns true
        /// </summary>
        /// <typeparam name="T">Parameter type</typeparam>
        /// <param name="command">Command</param>
        /// <param name="parameter">Optional command parameter</param>
        /// <returns>True if command executed, otherwise false</returns>
        public static bool TryExecute<T>(this ICommand<T> command, T parameter = default)
        {
            // Uses the typed CanExecute and Execute, so no cast from object takes place.
            if (command is not null && command.CanExecute(parameter))
            {
                command?.Execute(parameter);
                return true;
            }

            return false;
        }
    }
}
