/*
 * Decides whether the welcome experience should appear. It does so only when the feature flag is
 * enabled and the shown setting is not stored as true, and a missing setting counts as not shown.
 * MarkAsShown stores true, so later checks return false. The result is computed synchronously and
 * wrapped in a Task, which matches the Func<Task<bool>> shape that WelcomeStep takes.
 */
using System.Threading.Tasks;

using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Welcome
{
    public sealed class WelcomeService
    {
        public const string WelcomeExperienceFeatureId = "WelcomeExperience";
        public const string WelcomeExperienceShownSettingKey = "welcome_experience_shown";

        private readonly string appVersion;
        private readonly ISettingsContainer settings;
        private readonly IFeatureService featureService;

        public WelcomeService(
            IFeatureService featureService,
            ISettingsContainer settings,
            string appVersion)
        {
            this.featureService = featureService;
            this.appVersion = appVersion;
            this.settings = settings;
        }

        public Task<bool> ShouldShow()
        {
            // The feature check comes first, so when the feature is disabled the setting is never
            // read.
            return Task.FromResult(this.featureService.IsFeatureEnabled(WelcomeExperienceFeatureId)
                ? ShouldShowWelcomeExperience()
                : false);
        }

        public void MarkAsShown()
        {
            this.settings.AddOrUpdateValue(WelcomeExperienceShownSettingKey, true);
        }

        private bool ShouldShowWelcomeExperience()
        {
            return !this.settings.GetValueOrDefault(WelcomeExperienceShownSettingKey, false);
        }
    }
}
