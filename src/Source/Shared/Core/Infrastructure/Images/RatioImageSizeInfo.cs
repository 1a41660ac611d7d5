/*
 * Derives image and thumbnail pixel sizes from the screen's shorter side, a width ratio and an
 * aspect ratio, and shrinks the main width on metered connections.
 */
using System;
using Shared.Core.Infrastructure.Networking;
using Shared.Core.Infrastructure.Screen;

namespace Shared.Core.Infrastructure.Images
{
    public class RatioImageSizeInfo : IImageSizeInfo
    {
        private readonly INetworkManager networkManager;
        private readonly int desiredWidth;
        private readonly int desiredWidthMetered;
        private readonly double aspectRatio;

        public RatioImageSizeInfo(INetworkManager networkManager, IScreen screen, double desiredWidthToScreenRatio, double aspectRatio, double meteredWidthFraction, double thumbnailWidthFraction)
        {
            this.networkManager = networkManager;
            // For a 1080x1920 screen and a ratio of 0.5, the shorter side 1080 gives 540; a
            // metered fraction of 0.5 gives 270, a thumbnail fraction of 0.25 gives 135 and, at
            // aspect 1.5, a thumbnail height of 90.
            this.desiredWidth = (int)Math.Round(Math.Min(screen.WidthPixels, screen.HeightPixels) * desiredWidthToScreenRatio);
            this.aspectRatio = aspectRatio;

            this.desiredWidthMetered = (int)Math.Round(this.desiredWidth * meteredWidthFraction);
            this.ThumbnailWidth = (int)Math.Round(this.desiredWidth * thumbnailWidthFraction);
            this.ThumbnailHeight = (int)Math.Round(this.ThumbnailWidth / aspectRatio);
        }

        /// <summary>
        /// Evaluated on every read, so Width and Height follow the current metering state while the
        /// thumbnail sizes stay fixed from construction.
        /// </summary>
        public int Width => !this.networkManager.NetworkState.IsConnectionMetered ? this.desiredWidth : this.desiredWidthMetered;

        public int Height => (int)Math.Round(this.Width / aspectRatio);

        public int ThumbnailWidth { get; }

        public int ThumbnailHeight { get; }
    }
}
