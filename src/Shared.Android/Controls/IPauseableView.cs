/*
 * Declares a view that can be suspended and later resumed.
 */
#nullable enable

namespace Shared.Android.Controls
{
    public interface IPauseableView
    {
        void SuspendView();
        void ResumeView();
    }
}
