/*
 * A card stream with a behaviour and a settable placement string for sponsored content.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ISponsoredContentCardStream : ICardStreamWithBehaviour, ICardStream
    {
        string Placement { get; set; }
    }
}
