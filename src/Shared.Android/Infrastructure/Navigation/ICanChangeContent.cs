/*
 * Contract for a host that swaps its content to a fragment of the given type and returns that
 * fragment.
 */
using System;

namespace Shared.Android.Infrastructure.Navigation
{
    public interface ICanChangeContent
    {
        Views.BaseFragment ChangeContent(Type fragmentType);
    }
}
