/*
 * A named factory that builds a card stream from a Random and the layout's CardStreams.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ICardStreamFactory
    {
        string UniqueName { get; set; }

        ICardStream CreateCardStream(System.Random random, CardStreams layoutStreams);
    }
}
