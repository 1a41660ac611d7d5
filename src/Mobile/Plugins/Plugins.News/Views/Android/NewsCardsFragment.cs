/*
 * Android fragment for a NewsCardsViewModel page. After the base binding it turns on the sponsor
 * banner using the view model's sponsorships manager.
 */
using Android.Runtime;
using Android.Widget;
using Plugins.News.ViewModels;
using Shared.Android.Views.Content;

namespace Plugins.News.Views.Android
{
    [Register("plugins.news.views.android.NewsCardsFragment")]
    public class NewsCardsFragment : BaseContentCardsFragment<NewsCardsViewModel>
    {
        protected override void BindFragment(global::Android.OS.Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);
            EnableSponsorBanner(ViewModel.SponsorshipsManager);
        }
    }
}
