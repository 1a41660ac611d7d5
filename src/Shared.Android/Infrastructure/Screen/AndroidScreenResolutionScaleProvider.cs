/*
 * Reports a fixed resolution scale of 1 on Android, so scaled values pass through unchanged.
 */
using Android.App;
using Shared.Core.Infrastructure.Screen;

namespace Shared.Android.Infrastructure.Screen
{
    public class AndroidScreenResolutionScaleProvider : IScreenResolutionScaleProvider
    {
        public double ResolutionScale => 1d;
    }
}
