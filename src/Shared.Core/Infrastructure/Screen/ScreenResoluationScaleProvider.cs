/*
 * Holds a resolution scale given at construction and exposes it through
 * IScreenResolutionScaleProvider.
 */
namespace Shared.Core.Infrastructure.Screen
{
    internal sealed class ScreenResolutionScaleProvider : IScreenResolutionScaleProvider
    {
        public ScreenResolutionScaleProvider(double resolutionScale)
        {
            ResolutionScale = resolutionScale;
        }

        public double ResolutionScale { get; private set; }
    }
}
