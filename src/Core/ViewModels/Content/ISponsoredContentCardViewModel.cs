/*
 * Describes a sponsored content card that adds async, busy, thumbnail, URL navigation and error
 * behavior. It exposes an image URL, a title, a description, a click URL and the sponsor.
 */
using System;

using Shared.Core.Infrastructure.Layout;
using Shared.Core.Models;

namespace Shared.Core.ViewModels.Content 
{
    public interface ISponsoredContentCardViewModel :
        IContentCardViewModel,
        IAsyncCard,
        ICanBeBusy,
        ICardWithThumbnail,
        ICardWithUrlNavigation,
        ICanThrowErrors
    {
        string ImageUrl { get; }
        string Title { get; }
        string Description { get; }
        Uri ClickUrl { get; }
        Sponsor Sponsor { get; }
    }
}
