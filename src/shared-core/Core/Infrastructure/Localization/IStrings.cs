/*
 * Looks up a string by name through one GetString method.
 */
namespace Shared.Core.Infrastructure.Localization 
{
    public interface IStrings
    {
        string GetString(string name);
    }
}
