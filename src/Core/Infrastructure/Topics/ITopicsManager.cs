using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Topics
{
    /// <summary>
    /// Gets topic information for a given name, or all topics
    /// </summary>
    public interface ITopicsManager
    {
        /// <summary>
        /// The app default topic (async)
        /// </summary>
        /// <remarks>
        /// If the app has a default topic, this will be returned from the server
        /// Otherwise it will be the special "app" topic that contains everything else
        /// </remarks>
        Task<Topic> GetAppTopicAsync();

        /// <summary>
        /// Gets topic for a name (async)
        /// </summary>
        Task<Topic> GetTopicByNameAsync(string topicName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets topic for an ID (async)
        /// </summary>
        Task<Topic> GetTopicByIdAsync(string topicId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets topics in order set by the user
        /// </summary>
        Task<IList<Topic>> GetOrderedTopicsAsync(CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Gets topics in order set by the user along with if they're favorites
        /// </summary>
        Task<IList<(Topic Topic, FavoriteTopic FavoriteTopic)>> GetOrderedTopicsWithFavoritesAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the topics order based on the user settings
        /// </summary>
        string[] GetTopicsOrder();
        
        /// <summary>
        /// Reorders all the topics based on the user's preferences
        /// </summary>
        Task ReorderTopicsAsync(string topicIdToMove, string topicIdToMoveAfter = null);
    }
}
