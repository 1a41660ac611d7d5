/*
 * Exposes one read-only flag telling whether this is the first run after an upgrade.
 */
namespace Shared.Core.Infrastructure.Upgrade 
{
    public interface IUpgradeService
    {
        bool IsFirstRunAfterUpgrade { get; }
    }
}
