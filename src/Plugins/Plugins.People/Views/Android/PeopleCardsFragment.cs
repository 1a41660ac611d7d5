/*
 * Android fragment for PeopleCardsViewModel; all behaviour comes from BaseContentCardsFragment.
 */
using Plugins.People.ViewModels;
using Shared.Android.Views.Content;

namespace Plugins.People.Views.Android
{
    public class PeopleCardsFragment : BaseContentCardsFragment<PeopleCardsViewModel>
    {
    }
}
