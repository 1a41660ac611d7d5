/*
 * Describes an image view with a URL, an index, an int click callback, Cleanup, and optional
 * two-string logging callbacks plus an image type label.
 */
#nullable enable

using System;

namespace Shared.Android.Controls
{
    public interface IGlideImageViewBase
    {
        string? ImageUrl { get; set; }

        int ImageIndex { get; set; }

        Action<int>? ImageClicked { get; set; }

        void Cleanup();

        Action<string, string>? LogSetImageAction { get; set; }

        Action<string, string>? LogCleanUpAction { get; set; }

        string? LogImageType { get; set; }
    }
}
