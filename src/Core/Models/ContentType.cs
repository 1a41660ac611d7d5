/*
 * Lists content kinds; Any comes first, so it is the default, and Custom comes last.
 */
namespace Shared.Core.Models
{
    public enum ContentType
    {
        Any,
        Article,
        Image,
        Video,
        Course,
        Book,
        Profile,
        Event,
        Code,
        Answer,
        Download,
        Topic,
        Collection,
        Custom
    }
}
