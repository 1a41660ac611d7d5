/*
 * Exposes a package's name, version number and build version number as strings.
 */
namespace Shared.Core.Infrastructure.Package 
{
    public interface IPackageInfo
    {
        string Name { get; }
        string VersionNumber { get; }
        string BuildVersionNumber { get; }
    }
}
