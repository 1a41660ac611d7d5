/*
 * Describes a request to the "TopicPeopleEndpoint" data source for one page of people under a
 * topic. TopicId defaults to an empty string and is fixed after construction, while Page and
 * BypassCache stay settable.
 */
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Queries;

namespace Plugins.People.Infrastructure.Queries
{
    [Query(DataSourceId = "TopicPeopleEndpoint")]
    public class TopicPeopleQuery : IAppendableSetQuery, ICacheBusterQuery
    {
        public TopicPeopleQuery(IConfigurationManager configurationManager, string topicId = "", int page = 1)
        {
            TopicId = topicId;
            Page = page;
            Market = configurationManager.Market.ToLowerInvariant();
        }

        public bool Replace { get; set; }

        public string TopicId { get; }

        public string Market { get; }

        public bool BypassCache { get; set; }

        public int Page { get; set; }
    }
}
