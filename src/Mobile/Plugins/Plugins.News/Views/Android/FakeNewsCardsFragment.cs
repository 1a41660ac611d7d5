/*
 * Android fragment for the FakeNewsCardsViewModel page. All of its behavior comes from
 * BaseContentCardsFragment, and Register exposes it to Java under the given name.
 */
using Android.Runtime;
using Android.Views;
using Plugins.News.Infrastructure.Layout;
using Plugins.News.ViewModels;
using Shared.Android.Views.Content;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;

namespace Plugins.News.Views.Android
{
    [Register("plugins.news.views.android.FakeNewsCardsFragment")]
    public class FakeNewsCardsFragment : BaseContentCardsFragment<FakeNewsCardsViewModel>
    {
    }
}
