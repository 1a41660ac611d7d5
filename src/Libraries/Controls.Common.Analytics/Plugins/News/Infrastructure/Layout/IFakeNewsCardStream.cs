/*
 * Declares a card stream with placement behaviour under its own type, adding no members.
 */
using Shared.Core.Infrastructure.Layout;

namespace Plugins.News.Infrastructure.Layout
{
    public interface IFakeNewsCardStream : ICardStreamWithBehaviour
    {
    }
}
