/*
 * Pairs an author name with a publisher and builds one credit line from them. The constructors
 * turn a null author into an empty string and a null publisher into Publisher.Empty, and both
 * setters are private.
 */
namespace Shared.Core.Models
{
	public sealed class Attribution : IAttribution
	{
		public Attribution(string author) : this(author, null)
		{
		}

		public Attribution(IPublisher publisher) : this(null, publisher)
		{
		}

		public Attribution(string author, IPublisher publisher)
		{
			Author = author ?? string.Empty;
			Publisher = publisher ?? Shared.Core.Models.Publisher.Empty;
		}

		public string Author
		{
			get; private set;
		}

		public string FullAttribution
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(Author))
				{
					if (Publisher != null && !string.IsNullOrWhiteSpace(Publisher.Name))
					{
						// An author "Ann" with publisher "Daily" gives "Ann - Daily"; if the
						// publisher name is blank, only the author is returned.
						return Author + " - " + Publisher.Name;
					}
					else
					{
						return Author;
					}
				}
				else if (Publisher != null)
				{
					// With no author, the publisher name is returned alone; for Publisher.Empty
					// that name is empty.
					return Publisher.Name;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public IPublisher Publisher
		{
			get; private set;
		}

		public static IAttribution Empty { get; } = new Attribution((string)null, null);
	}
}
