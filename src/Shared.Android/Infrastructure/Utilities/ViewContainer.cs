/*
 * Records every non-null view found through the supplied lookup, so that all of them can be
 * disposed together when the container is disposed.
 */
using System;
using System.Collections.Generic;
using Android.Util;
using Android.Views;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Utilities
{
    public class ViewContainer : IDisposable
    {
        private readonly IList<View> views;
        private readonly Func<int, View> findViewById;

        public ViewContainer(Func<int, View> findViewById)
        {
            this.findViewById = findViewById;
            this.views = new List<View>();
        }

        public T FindViewById<T>(int id, bool ignoreFailedFindCheck = false) where T : View
        {
            // A null result is returned but not recorded, so disposal only touches views that were
            // found. A view of the wrong type for T throws an invalid cast.
            var view = (T)this.findViewById(id);

            if (view != null)
            {
                views.Add(view);
            }
            return view;
        }

        #region IDisposable Support
        private bool disposedValue = false; // To detect redundant calls

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes this run only once; later calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    foreach (var view in this.views)
                    {
                        view.Dispose();
                    }
                }

                disposedValue = true;
                // The list is cleared on the non-disposing path as well, which drops the
                // references without disposing the views.
                this.views.Clear();
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
        }
        #endregion
    }
}
