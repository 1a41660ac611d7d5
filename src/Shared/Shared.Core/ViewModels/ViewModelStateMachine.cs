/*
 * Atomically moves an int state from fromState to toState, returning false and leaving it
 * unchanged if it held anything else.
 */
using System.Threading;

namespace Shared.Core.ViewModels
{
    public static class ViewModelStateMachine
    {
        public static bool GoToState(ref int currentState, int fromState, int toState)
        {
            return Interlocked.CompareExchange(ref currentState, toState, fromState) == fromState;
        }
    }
}
