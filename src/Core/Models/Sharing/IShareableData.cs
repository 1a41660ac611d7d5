using System;
using System.Collections.Generic;

namespace Shared.Core.Models.Sharing
{
    public interface IShareableData
    {
        bool EnableShareCommand { get; }
        /// <summary>
        /// The flag and CustomShareMessage are separate settable properties, so either can change
        /// without the other.
        /// </summary>
        bool UseCustomShareMessage { get; set; }
        string ShareContentId { get; }
        string ShareTitle { get; }
        string ShareDescription { get; }

        List<IImage> Images { get; }

        /// <summary>
        /// For a media item, this would be the actual media item, for content, this would be the URL to share
        /// </summary>
        Uri SharingUrl { get; }

        /// <summary>
        /// The URL to the story/content
        /// </summary>
        Uri WebUrl { get; }

        Uri AppLink { get; }

        /// <summary>
        /// A custom share message
        /// </summary>
        ICustomShareMessage CustomShareMessage { get; set; }
    }
}
