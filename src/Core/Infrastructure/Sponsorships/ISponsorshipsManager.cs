using System.Threading.Tasks;

using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Sponsorships
{
    /// <summary>
    /// Gets sponsor information for a given placement
    /// </summary>
    public interface ISponsorshipsManager
    {
        /// <summary>
        /// Gets the next sponsorship for a placement (async)
        /// </summary>
        Task<Sponsorship> GetSponsorshipAsync(string placement);
    }
}
