using System.Threading.Tasks;
using System.Windows.Input;

namespace Shared.Core.Infrastructure.Commands
{
    /// <summary>
    ///     A specialized version of <see cref="ICommand" /> whose action can be awaited
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        ///     Executes the command with the provided parameter by invoking the <see cref="ICommand.Execute(object)" /> method.
        /// </summary>
        /// <remarks>
        ///     Exceptions thrown by the handler will propagate back to the caller.
        /// </remarks>
        /// <param name="parameter">The parameter to be passed to the action.</param>
        /// <returns>The task to be awaited</returns>
        Task ExecuteAsync(object parameter);
    }
}
