/*
 * A disposable scope that can also be ended directly by calling Done.
 */
using System;

namespace Shared.Core.ViewModels 
{
    public interface IBusyScope : IDisposable
    {
        void Done();
    }
}
