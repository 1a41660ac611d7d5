using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Models;

namespace Shared.Core.ViewModels
{
    /// <summary>
    /// Base view model class, defines a unique id, busy and error contexts.
    /// </summary>
    public abstract class BaseViewModel : BaseModel, IBaseViewModel
    {
        /// <summary>
        /// Base class for view models
        /// </summary>
        public BaseViewModel()
        {
            // Interlocked keeps ids distinct when view models are created on several threads at
            // once.
            UniqueId = Interlocked.Increment(ref idCounter);
        }

        /// <summary>
        /// Gets an object responsible for show, hide of busy indicator
        /// </summary>
        public IBusyContext BusyContext { get; } = ViewModels.BusyContext.Create();

        /// <summary>
        /// Gets a context containing error information
        /// </summary>
        public IErrorContext ErrorContext { get; } = new ErrorContext();

        /// <summary>
        /// Gets a unique id associated with the view model
        /// </summary>
        public long UniqueId { get; }

        /// <summary>
        /// Initialize the view model
        /// </summary>
        public virtual void Init(IDataStore dataStore)
        {
        }

        /// <summary>
        /// Start the view model
        /// </summary>
        public virtual Task StartAsync()
        {
            // Already completed, so subclasses that do not override this can still be awaited.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Called when the owning control is destroyed
        /// </summary>
        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// Called when the system requests memory to be trimmed
        /// </summary>
        public virtual void OnTrimMemory()
        {
        }

        /// <summary>
        /// Seeded from the local time as a 17-digit number (year to milliseconds), which fits in a
        /// long. Each new view model takes the next value.
        /// </summary>
        private static long idCounter = long.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture));
    }
}
