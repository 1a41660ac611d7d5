/*
 * Mutable holder for a physical region string and a flag saying whether it is valid.
 */
namespace Shared.Core.Infrastructure.Localization
{
    internal sealed class PhysicalLocation
    {
        public bool PhysicalRegionValid { get; set; }

        public string PhysicalRegion { get; set; }
    }
}
