/*
 * Carries one content item: title, excerpt, type, image, attribution, publish date, several links,
 * heat, service name, optional custom data, a featured message and child items. Everything is set
 * through the constructor and is read-only to outside code, except Children, which has a public
 * setter.
 */
using System;
using System.Collections.Generic;

namespace Shared.Core.Models
{
	public class Content
	{
		public Content(
			string title,
			string excerpt,
			ContentType contentType,
			IAttributedImageData image,
			IAttribution attribution,
			IPublishedDate publishDate,
			bool isFake,
			Uri url,
			Uri originalUrl,
			Uri editUrl,
			Uri shareUrl,
			Uri sourceUrl,
			int heat,
			string serviceName,
			object customData = null,
			string featuredMessage = null,
			List<Content> children = null)
		{
			Title = title;
			Excerpt = excerpt;
			this.ContentType = contentType;
			this.Image = image;
			this.Attribution = attribution;
			this.PublishDate = publishDate;
			this.IsFake = isFake;
			this.Url = url;
			this.OriginalUrl = originalUrl;
			this.EditUrl = editUrl;
			this.ShareUrl = shareUrl;
			this.SourceUrl = sourceUrl;
			this.Heat = heat;
			this.ServiceName = serviceName;
			this.CustomData = customData;
			this.FeaturedMessage = featuredMessage;
			// The children list is stored as given, not copied, and is null when the argument is
			// left out.
			this.Children = children;
		}

		public string Title { get; protected set; }

		public string Excerpt { get; protected set; }

		public ContentType ContentType { get; protected set; }

		/// <value>Img content.</value>
		public IAttributedImageData Image { get; protected set; }

		/// <summary>
		/// The constructor takes no video, so this stays null unless a derived class sets it.
		/// </summary>
		public string Video { get; protected set; }

		public IAttribution Attribution { get; protected set; }

		public IPublishedDate PublishDate { get; protected set; }

		public bool IsFake { get; protected set; }

		public Uri Url { get; protected set; }

		public Uri OriginalUrl { get; protected set; }		

		public Uri EditUrl { get; protected set; }

		public Uri ShareUrl { get; protected set; }

		public Uri SourceUrl { get; protected set; }

		public int Heat { get; protected set; }

		/// <value>The name of the service that provided the content.</value>
		public string ServiceName { get; }

		/// <summary>
		/// Any object can be stored here; its type is not checked.
		/// </summary>
		public object CustomData { get; protected set; }

		public string FeaturedMessage { get; protected set; }

		/// <value> A list of children Content.</value>
		public List<Content> Children { get; set; }
	}
}
