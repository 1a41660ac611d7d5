/*
 * Creates a section from the layout's card streams and a Random.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ISectionFactory
    {
        ISection Create(CardStreams layoutStreams, System.Random random);
    }
}
