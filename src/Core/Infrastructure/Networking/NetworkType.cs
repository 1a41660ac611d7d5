/*
 * Lists network kinds; Offline comes first, so it is the default value.
 */
namespace Shared.Core.Infrastructure.Networking 
{
    public enum NetworkType
    {
        Offline,
        WiFi,
        Cellular,
        LAN
    }
}
