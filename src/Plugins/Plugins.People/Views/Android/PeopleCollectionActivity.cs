/*
 * Android activity for a people collection, shown through UrlPeopleCardsFragment. The Multiple
 * launch mode lets several instances coexist, and ChromeActivity is its parent for up navigation.
 * Orientation or screen-size changes don't recreate it.
 */
using System;
using Shared.Android.Views;
using Shared.Android.Views.Content;
using Plugins.People.ViewModels;
using Android.App;
using Android.Content.PM;

namespace Plugins.People.Views.Android
{
    [Activity(
        Label = "PeopleCollectionActivity",
        LaunchMode = LaunchMode.Multiple,
        ParentActivity = typeof(ChromeActivity),
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class PeopleCollectionActivity : BaseContentCollectionActivity<PeopleCollectionViewModel>
    {
        #region BaseContentCollectionActivity

        protected override Type ContentCardsFragmentType => typeof(UrlPeopleCardsFragment);

        #endregion
    }
}
