/*
 * Posts an action to the main thread; the returned task finishes once the action is posted, not
 * once it has run.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Android.Infrastructure
{
    public class AndroidDispatcher : Core.Infrastructure.IDispatcher
    {
        public Task Execute(Action action)
        {
            return Task.Run(()=>
                            global::Android.App.Application.SynchronizationContext.Post(_=>action(),null));
        }
    }
}
