/*
 * Detects the first run after a major or minor version change by comparing the app version with a
 * version string kept in settings. When they differ, it stores the new version. The answer is
 * computed once per instance and then cached, so the stored value is written at most once per
 * instance.
 */
using System;
using System.Globalization;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Upgrade
{
    public sealed class UpgradeService : SettingsBase, IUpgradeService
    {
        private bool? isFirstRunAfterUpgrade;

        public UpgradeService(Version appVersion, ISettingsContainer settingsContainer)
            : base(settingsContainer)
        {
            this.CurrentVersion = appVersion;
        }

        public Version CurrentVersion { get; }

        private string LastRunVersion
        {
            get => GetProperty("1.0.0.0", "LastRunVersion");
            set => SetProperty(value, "LastRunVersion");
        }

        public bool IsFirstRunAfterUpgrade
        {
            get
            {
                if (isFirstRunAfterUpgrade.HasValue == false)
                {
                    var lastVersion = new Version(this.LastRunVersion);
                    // Build and revision are ignored: 2.3.0 to 2.3.7 is not an upgrade, while 2.3
                    // to 2.4 is.
                    if (CurrentVersion.Major != lastVersion.Major || CurrentVersion.Minor != lastVersion.Minor)
                    {
                        // The stored string is formatted invariantly so the Version constructor
                        // can parse it on the next run.
                        this.LastRunVersion = string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", CurrentVersion.Major, CurrentVersion.Minor, CurrentVersion.Build, CurrentVersion.Revision);
                        this.isFirstRunAfterUpgrade = true;
                    }
                    else
                    {
                        this.isFirstRunAfterUpgrade = false;
                    }
                }

                return this.isFirstRunAfterUpgrade.Value;
            }
        }
    }
}
