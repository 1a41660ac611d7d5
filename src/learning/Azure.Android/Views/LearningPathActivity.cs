/*
 * An Android activity that shows a learning path by hosting UrlLearningCardsFragment. Each launch
 * creates a new instance, and rotation or resizing does not recreate it.
 */
using Android.App;
using Android.Content.PM;
using Plugins.Learning.ViewModels;
using Shared.Android.Views;
using Shared.Android.Views.Content;
using System;

namespace Plugins.Learning.Views.Android
{
    [Activity(ParentActivity = typeof(ChromeActivity), Label = "LearningPathActivity", LaunchMode = LaunchMode.Multiple, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class LearningPathActivity : BaseContentCollectionActivity<LearningPathViewModel>
    {
        protected override Type ContentCardsFragmentType { get { return typeof(UrlLearningCardsFragment); } }
    }
}
