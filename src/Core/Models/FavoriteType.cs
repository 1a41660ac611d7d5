/*
 * Lists favorite kinds; Unknown is the default and Topic is the only other kind.
 */
namespace Shared.Core.Models 
{
    public enum FavoriteType
    {
        Unknown,
        Topic
    }
}
