/*
 * Reports desktop and mobile as two separate flags.
 */
namespace Shared.Core.Infrastructure.DeviceInformation
{
    public interface IDeviceInformation
    {
        bool IsDesktop { get; }

        bool IsMobile { get; }
    }
}
