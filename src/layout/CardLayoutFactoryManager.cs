/*
 * Holds the layout pages loaded from JSON and hands out streams and layouts by page name.
 * Initialize creates the three converters and the serializer, so it must run first; the factory
 * registration then fills the converters. InitializeLayoutsAsync deserializes the default layout
 * off the calling thread and merges its pages into layoutPages. BuildStreams and BuildCardLayout
 * look a page up under layoutPagesLock and delegate to it. BuildCardLayout takes a CardStreams
 * set, such as the one BuildStreams produced for the same page and style.
 */
using Newtonsoft.Json;
using Shared.Core.Infrastructure.Downloaders;
using Shared.Core.Infrastructure.FileSystem;
using Shared.Core.Infrastructure.Json;
using Shared.Core.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Layout
{
	public class CardLayoutFactoryManager
	{
		public CustomCreationConverter<ISectionFactory> SectionFactoryConverter { get; private set; }
		public CustomCreationConverter<ICardStreamFactory> CardStreamFactoryConverter { get; private set; }
		public CustomCreationConverter<IPlacementBehaviourFactory> PlacementBehaviourFactoryConverter { get; private set; }

		private IFolderWrapper folderWrapper;
		private DownloadOptions queryOptions;
		private JsonSerializer serializer;
		private CardLayoutPageCollectionFactory defaultPagesFactory;
		private object layoutPagesLock = new object();
		/// <summary>
		/// Maps page name to page factory; every merge and lookup of its contents takes
		/// layoutPagesLock.
		/// </summary>
		private Dictionary<string, CardLayoutPageFactory> layoutPages;

		public void Initialize()
		{
			// Build the JSON converter for deserializing CardLayoutPageCollectionFactory objects that may have derived types for
			// ISectionFactory or ICardStreamFactory
			layoutPages = new Dictionary<string, CardLayoutPageFactory>();
			SectionFactoryConverter = new CustomCreationConverter<ISectionFactory>();
			CardStreamFactoryConverter = new CustomCreationConverter<ICardStreamFactory>();
			PlacementBehaviourFactoryConverter = new CustomCreationConverter<IPlacementBehaviourFactory>();

			queryOptions = new DownloadOptions{ RetryCount = 0, FailWithException = true, BypassCache = true };

			var converters = new List<JsonConverter>
			{
				SectionFactoryConverter,
				CardStreamFactoryConverter,
				PlacementBehaviourFactoryConverter,
			};

			var settings = new JsonSerializerSettings{
				TypeNameHandling = TypeNameHandling.None,
				Converters = converters
			};

			// With TypeNameHandling.None, type metadata embedded in the JSON is not used; the
			// concrete factory types come from the three converters listed above.
			this.serializer = JsonSerializer.CreateDefault(settings);
		}

		/// <summary>
		/// Parses the json only to check that it deserializes. The result is discarded and
		/// layoutPages is left unchanged, and any failure is logged and reported as false rather
		/// than thrown.
		/// </summary>
		public bool WarmUp(string json)
		{
			try
			{
				LoadFactoryFromString(json);
			}
			catch (Exception e)
			{
				Logger.Instance.LogMessage(nameof(CardLayoutFactoryManager), LoggingLevel.Error, e);
				return false;
			}

			return true;
		}

		public async Task InitializeLayoutsAsync(Stream defaultLayoutStream, IFolderWrapper folderWrapper)
		{
			this.folderWrapper = folderWrapper;

			// Deserialization runs on the thread pool. The await below rethrows any exception into
			// the catch, which reports and logs it instead of failing the caller, and in that case
			// no pages are added.
			var task = Task.Run(() => LoadFactoryFromStream(defaultLayoutStream));

			try
			{
				defaultPagesFactory = await task;
				// Merges rather than replaces: a page name that is already present is overwritten,
				// and other pages stay.
				ApplyLayoutPages(defaultPagesFactory);
			}
			catch(Exception e)
			{
				Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
				Logger.Instance.LogMessage("Tasks", LoggingLevel.Error, e);
			}
		}
		
		/// <summary>
		/// Returns a list of all loaded page names
		/// </summary>
		/// <returns>A sequence of loaded page names</returns>
		public IEnumerable<string> GetLoadedPageNames()
		{
			lock (layoutPagesLock)
			{
				return layoutPages.Keys;
			}
		}

		public CardStreams BuildStreams(string pageName, CardLayoutStyleInfo info, Random random)
		{
			var pageFactory = GetPageFactory(pageName);

			return pageFactory.CreateCardStreams(pageName, info, random);
		}

		public CardLayout BuildCardLayout(string pageName, CardLayoutStyleInfo info, CardStreams layoutStreams, Random random)
		{
			var pageFactory = GetPageFactory(pageName);

			return pageFactory.CreateCardLayout(pageName, info, layoutStreams, random);
		}

		/// <summary>
		/// Disposing the StreamReader also disposes the stream passed in, so the caller's stream is
		/// closed once loading ends.
		/// </summary>
		private CardLayoutPageCollectionFactory LoadFactoryFromStream(Stream stream)
		{
			using (var streamReader = new StreamReader(stream))
			{
				using (var jsonReader = new JsonTextReader(streamReader))
				{
					try
					{
						return serializer.Deserialize<CardLayoutPageCollectionFactory>(jsonReader);
					}
					catch (Exception)
					{
						// Stops in an attached debugger at the failure, then rethrows with the
						// original stack.
						Debugger.Break();
						throw;
					}
				}
			}
		}

		private CardLayoutPageCollectionFactory LoadFactoryFromString(string layoutData)
		{
			using (var streamReader = new StringReader(layoutData))
			{
				using (var jsonReader = new JsonTextReader(streamReader))
				{
					return serializer.Deserialize<CardLayoutPageCollectionFactory>(jsonReader);
				}
			}
		}

		private void ApplyLayoutPages(CardLayoutPageCollectionFactory pageCollectionFactory)
		{
			if (pageCollectionFactory?.Pages != null)
			{
				lock (layoutPagesLock)
				{
					foreach (var pair in pageCollectionFactory.Pages)
					{
						this.layoutPages[pair.Key] = pair.Value;
					}
				}
			}
		}

		/// <summary>
		/// This lookup is shared by BuildStreams and BuildCardLayout. Blank names fail validation,
		/// and unknown names throw an ArgumentException that names the page.
		/// </summary>
		private CardLayoutPageFactory GetPageFactory(string pageName)
		{
			ArgumentValidator.ValidateNullOrWhiteSpace(nameof(pageName), pageName);

			CardLayoutPageFactory pageFactory = null;

			lock (layoutPagesLock)
			{
				if (!this.layoutPages.TryGetValue(pageName, out pageFactory))
				{
					throw new ArgumentException("Invalid page name '" + pageName + "'", nameof(pageName));
				}
			}

			return pageFactory;
		}
	}
}
