/*
 * Contract for a hub fragment that can be sent to its first tab.
 */
namespace Shared.Android.Views
{
    public interface IHubFragment
    {
        void NavigateToFirstTab();
    }
}
