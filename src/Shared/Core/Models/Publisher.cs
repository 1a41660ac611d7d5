/*
 * A publisher name with an optional icon. A null name becomes empty, and Empty is a shared
 * instance with an empty name and no icon.
 */
namespace Shared.Core.Models
{
	public sealed class Publisher : IPublisher
	{
		public Publisher(string name, IImage icon)
		{
			Name = name ?? string.Empty;
			Icon = icon;
		}

		public IImage Icon
		{
			get; set;
		}

		public string Name
		{
			get; private set;
		}

		public static IPublisher Empty { get; } = new Publisher(null, null);
	}
}
