/*
 * Contract for views that take a callback when the orientation changes.
 */
namespace Shared.Android.Views
{
    public interface INotifyOrientationChange
    {
        void OnOrientationChanged();
    }
}
