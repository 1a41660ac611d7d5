/*
 * Registers the learning plugin with the host app. CanHandleUrl claims learning collection URLs
 * for LearningPathViewModel, and RegisterCardStreamFactories maps three card stream names to their
 * factory types. A private helper registers cached query executors for learning and URL queries.
 */
using Plugins.Learning.Infrastructure.Layout;
using Plugins.Learning.Infrastructure.Queries;
using Plugins.Learning.Models;
using Plugins.Learning.ViewModels;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Models;
using System.Text.RegularExpressions;


namespace Plugins.Learning
{
    public class PluginSetup : IPluginSetup
    {
        public bool CanHandleUrl(string url, out System.Type viewModelType)
        {
            if (Regex.IsMatch(url, @"https:\/\/((docs-portal\.example)|([\w-]+\.github\.io))\/[\w-]+\/api\/learning\/collections\/.+"))
            {
                viewModelType = typeof(LearningPathViewModel);
                return true;
            }
            else
            {
                // The out parameter must be assigned on every path, so a null type goes with a
                // false result.
                viewModelType = null;
                return false;
            }
        }

        /// <summary>
        /// Each executor is a lazily created singleton of the cached executor, one per query type
        /// and LearningResources result pair.
        /// </summary>
        private void RegisterQueryExecutors(ILocator locator)
        {
            locator.RegisterLazySingleton<IQueryExecutor<LearningQuery, LearningResources>>(() => new CachedQueryExecutor<LearningQuery, LearningResources>());
            locator.RegisterLazySingleton<IQueryExecutor<UrlQuery, LearningResources>>(() => new CachedQueryExecutor<UrlQuery, LearningResources>());
        }

        public void RegisterCardStreamFactories(CardLayoutFactoryManager manager)
        {
            manager.CardStreamFactoryConverter.RegisterCreationType("LearningCardStream", typeof(LearningCardStreamFactory));
            manager.CardStreamFactoryConverter.RegisterCreationType("UrlLearningCardStream", typeof(UrlLearningCardStreamFactory));
            manager.CardStreamFactoryConverter.RegisterCreationType("SearchLearningCardStream", typeof(SearchLearningCardStreamFactory));
        }
    }
}
