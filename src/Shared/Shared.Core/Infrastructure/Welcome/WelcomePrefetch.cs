using System;
using System.Threading.Tasks;

using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Welcome
{
    public static class WelcomePrefetch
    {
        /// <summary>
        /// Gets the preload func for the welcome topic selection screen
        /// NOTE: This will load up a new query in order to ensure that this is performed before the base class load methods not being properly adjusted by a child class
        /// </summary>
        /// <param name="configurationManager"></param>
        /// <param name="topicsQueryExecutor"></param>
        /// <returns></returns>
        public static Func<Task> GetForWelcomeScreen(
            IConfigurationManager configurationManager,
            IQueryExecutor<TopicsQuery, Models.Topics> topicsQueryExecutor)
        {
            // Each call builds a fresh query, so the delegate can be invoked repeatedly. Only the
            // execution is awaited; the returned topics are not used here.
            return async () =>
            {
                var query = new TopicsQuery(configurationManager);
                await topicsQueryExecutor.ExecuteAsync(query);
            };
        }
    }
}
