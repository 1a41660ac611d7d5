// Stand-in for the AndroidX Browser binding (AndroidX.Browser.CustomTabs): no browser offers a Custom Tabs service
// here, so GetPackageName finds none and ConnectAndInitialize answers false; a custom tabs intent launches as a plain
// ACTION_VIEW intent.
using System.Collections.Generic;
using Android.Content;

namespace AndroidX.Browser.CustomTabs
{
    public static class CustomTabsClient
    {
        public static bool ConnectAndInitialize(Context context, string packageName) => false;

        /// <summary>The package of the browser offering a Custom Tabs service (of those given, else any): none here.</summary>
        public static string GetPackageName(Context context, IList<string> packages) => null;
    }

    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Intent intent = new Intent(Intent.ActionView);

            public Builder AddDefaultShareMenuItem()
            {
                intent.PutExtra("android.support.customtabs.extra.SHARE_MENU_ITEM", 1);
                return this;
            }

            public Builder SetShowTitle(bool showTitle)
            {
                intent.PutExtra("android.support.customtabs.extra.TITLE_VISIBILITY", showTitle ? 1 : 0);
                return this;
            }

            public CustomTabsIntent Build() => new CustomTabsIntent(intent);
        }
    }
}
