/*
 * Image orientation: landscape (0, the default value) or portrait (1).
 */
namespace Shared.Core.Infrastructure.Images
{
    public enum ImageOrientation
    {
        Landscape = 0,
        Portrait
    }
}
