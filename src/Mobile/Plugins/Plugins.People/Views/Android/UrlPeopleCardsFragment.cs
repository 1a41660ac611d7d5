/*
 * Binds the URL people cards view model to the base content cards fragment, adding no behavior.
 */
using Android.Runtime;

using Plugins.People.ViewModels;
using Shared.Android.Views.Content;

namespace Plugins.People.Views.Android
{
    [Register("plugins.people.views.android.UrlPeopleCardsFragment")]
    public class UrlPeopleCardsFragment :
        BaseContentCardsFragment<UrlPeopleCardsViewModel>
    { }
}
