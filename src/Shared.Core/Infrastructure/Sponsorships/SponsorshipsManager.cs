/*
 * Loads sponsorships on demand and returns the first one placed at a given placement. The first
 * GetSponsorshipAsync runs the sponsorships query when the Sponsorships feature is enabled and
 * keeps the list. Only a non-empty list counts as loaded. With the feature off or an empty or null
 * response, the list stays empty and every later call checks the feature again and re-queries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Sponsorships
{
    public class SponsorshipsManager : ISponsorshipsManager
    {
        private readonly IConfigurationManager configurationManager;
        private readonly IFeatureService featureService;
        private readonly IQueryExecutor<SponsorshipsQuery, Models.Sponsorships> sponsorshipsQueryExecutor;
        /// <summary>
        /// Null until the first load, then never null.
        /// </summary>
        private List<Sponsorship> todaySponsorships;

        public SponsorshipsManager(
            IConfigurationManager configurationManager,
            IFeatureService featureService,
            IQueryExecutor<SponsorshipsQuery, Models.Sponsorships> sponsorshipsQueryExecutor)
        {
            this.configurationManager = configurationManager;
            this.featureService = featureService;
            this.sponsorshipsQueryExecutor = sponsorshipsQueryExecutor;
        }

        public async Task<Sponsorship> GetSponsorshipAsync(string placement)
        {
            await InitializeSponsorshipsAsync();

            // Returns null when no sponsorship lists the placement.
            return todaySponsorships.FirstOrDefault(s => s.Placements.Contains(placement));
        }

        private async Task InitializeSponsorshipsAsync()
        {
            // A previously loaded non-empty list is reused without querying.
            if (todaySponsorships?.Count > 0)
            {
                return;
            }

            if (featureService.IsFeatureEnabled(FeatureType.Sponsorships.ToString()))
            {
                var query = new SponsorshipsQuery(configurationManager);
                var response = await sponsorshipsQueryExecutor.ExecuteAsync(query);
                // A null response or null Value leaves the list null, and the step below turns it
                // into an empty one.
                todaySponsorships = response?.Value;
            }

            if (todaySponsorships == null)
            {
                todaySponsorships = new List<Sponsorship>();
            }
        }
    }
}
