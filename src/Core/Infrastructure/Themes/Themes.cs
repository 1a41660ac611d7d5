/*
 * Lists the two themes; Light comes first, so it is the default value.
 */
namespace Shared.Core.Infrastructure.Themes
{
    public enum Themes
    {
        Light,
        Dark
    }
}
