/*
 * Android fragment for the search news page; after the base binding it enables the search bar.
 */
using Android.Runtime;
using Plugins.News.ViewModels;
using Shared.Android.Views.Content;

namespace Plugins.News.Views.Android
{
    [Register("plugins.news.views.android.SearchNewsCardsFragment")]
    public class SearchNewsCardsFragment : BaseContentCardsFragment<SearchNewsCardsViewModel>
    {
        protected override void BindFragment(global::Android.OS.Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);
            EnableSearchBar();
        }
    }
}
