/*
 * Exposes a single read-only resolution scale value as a double.
 */
namespace Shared.Core.Infrastructure.Screen
{
    public interface IScreenResolutionScaleProvider
    {
        double ResolutionScale { get; }
    }
}
