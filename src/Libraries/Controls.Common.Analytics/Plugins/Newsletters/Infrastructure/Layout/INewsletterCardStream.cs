/*
 * Declares a card stream with placement behaviour under its own type, adding no members.
 */
using Shared.Core.Infrastructure.Layout;

namespace Plugins.Newsletters.Infrastructure.Layout
{
    public interface INewsletterCardStream : ICardStreamWithBehaviour
    {
    }
}
