using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Screen
{
    /// <summary>
    /// Convenience utility for getting normalized metrics about the current screen
    /// </summary>
    public interface IScreen
    {
        /// <summary>
        /// The pixel threshold we consider to be a small screen
        /// </summary>
        int SmallScreenWidth { get; }

        /// <summary>
        /// Is the current screen considered small (less than 720px) or not
        /// </summary>
        bool IsSmallScreen { get; }

        /// <summary>
        /// The screen width multiplied by the scale factor, including space the status bar and notification panel might take up
        /// </summary>
        double WidthDip { get; }

        /// <summary>
        /// The screen height multiplied by the scale factor, including space the status bar and notification panel might take up
        /// </summary>
        double HeightDip { get; }

        /// <summary>
        /// The screen width including space the status bar and notification panel might take up
        /// </summary>
        double WidthPixels { get; }

        /// <summary>
        /// The screen height including space the status bar and notification panel might take up
        /// </summary>
        double HeightPixels { get; }

        /// <summary>
        /// Scale factor of the device, i.e. an iPhone 6 would be 2x, an iPhone 6+ would be 3x, etc...
        /// </summary>
        double ScaleFactor { get; }

        /// <summary>
        /// Is the device in landscape mode?
        /// </summary>
        bool IsLandscape { get; }

        /// <summary>
        /// Is the device a tablet?
        /// </summary>
        bool IsTablet { get; }

        /// <summary>
        /// Gets the device screen resolution
        /// </summary>
        ScreenSize GetScreenResolution();

        /// <summary>
        /// Takes a screenshot and returns an it opaque data of the result (a string with binary data in it would be a good representation, or null if there was an issue
        /// </summary>
        Task<string> CaptureScreenShotAsync();

        /// <summary>
        /// Call when the screen size has changed
        /// </summary>
        void OnScreenUpdated();
    }
}
