/*
 * Shows the people search page as a content cards fragment and turns on the search bar once the
 * base binding has run.
 */
using Android.Runtime;
using Android.OS;

using Shared.Android.Views.Content;
using Plugins.People.ViewModels;

namespace Plugins.People.Views.Android
{
    [Register("plugins.people.views.android.SearchPeopleCardsFragment")]
    public class SearchPeopleCardsFragment : BaseContentCardsFragment<SearchPeopleCardsViewModel>
    {
        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);
            
            EnableSearchBar();
        }
    }
}
