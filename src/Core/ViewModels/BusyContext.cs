using System;
using System.Collections.Generic;
using System.Linq;

using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Models;

namespace Shared.Core.ViewModels
{
    /// <summary>
    /// Tracks a list of nested busy scopes. IsBusy stays true while any scope is registered, and
    /// Message follows the most recently added scope that is still registered.
    /// </summary>
    public sealed class BusyContext : BaseModel, IBusyContext
    {
        /// <summary>
        /// Raised when BusyContext.IsBusy changed
        /// </summary>
        public event EventHandler IsBusyChanged;

        /// <summary>
        /// Gets or sets if the BusyContext IsBusy
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return isBusy;
            }

            set
            {
                // IsBusyChanged is raised only when SetProperty reports a change, so a second
                // nested scope does not raise it again.
                if (SetProperty(ref isBusy, value))
                {
                    IsBusyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets message displayed when BusyContext is busy
        /// </summary>
        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                SetProperty(ref message, value);
            }
        }

        /// <summary>
        /// Releases all busy scopes
        /// </summary>
        public void AllDone()
        {
            // Scopes are dropped without being disposed. Their later Done or Dispose calls find
            // themselves absent and do nothing.
            scopes.Clear();
            currentScope = null;
            Message = string.Empty;
            IsBusy = false;
        }

        /// <summary>
        /// Creates a new busy scope
        /// </summary>
        public IBusyScope SetBusy(string message = null)
        {
            // Creating the scope registers it and sets IsBusy. The caller must call Done or
            // Dispose to release it. A null message becomes empty.
            return new BusyScope(this, message);
        }

        /// <summary>
        /// Creates a new BusyContext
        /// </summary>
        public static IBusyContext Create()
        {
            return new BusyContext();
        }

        /// <summary>
        /// Disposes the BusyContext and releases all busy scopes
        /// </summary>
        /// <param name="disposing">true if should dispose managed resources</param>
        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    AllDone();
                }

                // Set even when disposing is false, so any later Dispose call is a no-op.
                isDisposed = true;
            }
        }

        /// <summary>
        /// Disposes the BusyContext and releases all busy scopes
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// A busy scope
        /// </summary>
        private class BusyScope : IBusyScope
        {
            public BusyScope(BusyContext context, string message)
            {
                this.context = context;
                this.message = message ?? string.Empty;

                // Register new scope with context
                this.context.scopes.Add(this);
                // The newest scope's message replaces the shown one. currentScope is updated only
                // when a scope is released.
                this.context.Message = this.message;
                this.context.IsBusy = true;
            }

            /// <summary>
            /// Releases the busy scope (sets IsBusy to false if this is the last busy scope)
            /// </summary>
            public void Done()
            {
                // Makes Done idempotent and ignores scopes already cleared by AllDone. The lookup
                // is by reference, because BusyScope does not override Equals.
                if (context.scopes.Contains(this))
                {
                    context.scopes.Remove(this);
                    // Release order does not matter. With scopes A "Loading" then B "Saving",
                    // releasing B shows "Loading", and releasing A first keeps "Saving".
                    context.currentScope = context.scopes.LastOrDefault();
                    if (context.currentScope != null)
                    {
                        // Reset to previous busy state
                        context.Message = context.currentScope.message;
                    }
                    else
                    {
                        context.Message = string.Empty;
                        // IsBusy only goes false once the last scope is gone.
                        context.IsBusy = false;
                    }
                }
            }

            /// <summary>
            /// Disposes the busy scope
            /// </summary>
            /// <param name="disposing">true if should dispose managed resources</param>
            private void Dispose(bool disposing)
            {
                if (!isDisposed)
                {
                    if (disposing)
                    {
                        Done();
                    }

                    isDisposed = true;
                }
            }

            /// <summary>
            /// Disposes the busy scope
            /// </summary>
            public void Dispose()
            {
                Dispose(true);
            }

            private readonly BusyContext context;
            private readonly string message;
            private bool isDisposed;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private BusyContext()
        {
        }

        private readonly List<BusyScope> scopes = new List<BusyScope>();
        private BusyScope currentScope;
        private string message = string.Empty;
        private bool isBusy;
        private bool isDisposed;
    }
}
