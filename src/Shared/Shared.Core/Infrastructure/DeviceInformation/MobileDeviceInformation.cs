/*
 * Reports a fixed device kind: IsMobile always returns true and IsDesktop always returns false.
 */
namespace Shared.Core.Infrastructure.DeviceInformation
{
    public class MobileDeviceInformation : IDeviceInformation
    {
        public bool IsDesktop
        {
            get { return false; }
        }

        public bool IsMobile
        {
            get { return true; }
        }
    }
}
