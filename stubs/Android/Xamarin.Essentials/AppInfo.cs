// Stand-in for Xamarin.Essentials.AppInfo (not served here): there is no system settings screen,
// so showing it is recorded for a run to show.
namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static int SettingsUIShownCount { get; private set; }

        public static void ShowSettingsUI()
        {
            SettingsUIShownCount++;
        }
    }
}
