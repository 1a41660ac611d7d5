/*
 * Wraps an asynchronous delegate as a command that reports itself unavailable while a run is in
 * progress; the non-generic form ignores the command parameter.
 */
using System;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Extensions;

namespace Shared.Core.Infrastructure.Commands
{
    public class AsyncCommand<TModel> : CommandBase, IAsyncCommand
    {
        private Func<TModel, Task> action;
        private bool isBusy;

        public AsyncCommand(Func<TModel, Task> action)
        {
            this.action = action;
        }

        public override bool CanExecute(object? parameter) => !this.isBusy;

        /// <summary>
        /// The task is not awaited but handed to LogAndContinueOnFaulted, so Execute returns once
        /// the delegate first yields.
        /// </summary>
        public override void Execute(object? parameter) => this.ExecuteAsync(parameter).LogAndContinueOnFaulted();

        public async Task ExecuteAsync(object? parameter)
        {
            try
            {
                this.isBusy = true;
                this.OnCanExecuteChanged();
                await this.action((TModel)parameter);
            }
            finally
            {
                // Runs in finally so the command becomes available again even when the delegate
                // throws.
                this.isBusy = false;
                this.OnCanExecuteChanged();
            }
        }
    }

    public class AsyncCommand : AsyncCommand<object>
    {
        public AsyncCommand(Func<Task> action)
            : base(o => action())
        {
        }
    }
}
