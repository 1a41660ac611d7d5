using System;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure
{
    /// <summary>
    /// A dispatcher allows you to tell the UI thread to execute some code for you
    /// </summary>
    public interface IDispatcher
    {
        /// <summary>
        /// The Execute methods tries to run the specified <paramref name="action"/> on the UI thread
        /// and returns immediately without waiting for the action to complete.
        /// </summary>
        /// <returns>A Task representing the asynchronous operation</returns>
        Task Execute(Action action);
    }
}
