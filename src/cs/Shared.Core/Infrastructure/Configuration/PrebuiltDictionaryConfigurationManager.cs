/*
 * Loads a market's prebuilt configuration and exposes its Manifest and Custom sections.
 * InitializeAsync tries the current market from IMarketization first and then the fallback market.
 * It applies the user's stored path overrides before it wraps the Manifest section and stores
 * Custom, and only then sets IsInitialized. If neither market has a dictionary, nothing is
 * assigned, IsInitialized stays false, and Manifest and Custom remain null.
 */
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Configuration.Manifest;
using Shared.Core.Infrastructure.Localization;

namespace Shared.Core.Infrastructure.Configuration
{
	public sealed class PrebuiltDictionaryConfigurationManager : IConfigurationManager
	{
		public const string ConfigurationOverridesKey = "ConfigurationOverrides";

		readonly IMarketization marketization;

		public PrebuiltDictionaryConfigurationManager (
			IMarketization marketization
		)
		{
			ArgumentValidator.ValidateNull ("marketization", marketization);

			this.marketization = marketization;
		}

		public string Market {
			get { return this.marketization.GetCurrentMarket (); }
		}

		public string FallbackMarket {
			get { return this.marketization.FallbackMarket; }
		}

		public AppManifest Manifest { get; private set; }
		public DictionaryConfigurationItem Custom { get; private set; }

		public bool IsInitialized { get; private set; }

		public async Task InitializeAsync ()
		{
			var market = Market;

			if (!PrebuiltDictionary.HasDictionary (market))
				market = this.FallbackMarket;

			if (PrebuiltDictionary.HasDictionary (market)) {
				var dictionary = PrebuiltDictionary.GetDictionary (market);
				ApplyOverrides (dictionary);

				Manifest = new AppManifest (dictionary.GetDictionary ("Manifest"));
				this.Custom = dictionary.GetDictionary ("Custom");

				IsInitialized = true;
			}
		}

		/// <summary>
		/// Applies the setting ConfigurationOverrides: lines of path=value, e.g.
		/// Manifest.DataSources.NewsEndpoint.URLTemplate=http://127.0.0.1:5080/news/{Path}/page/{Page}/
		/// </summary>
		static void ApplyOverrides (DictionaryConfigurationItem dictionary)
		{
			var overrides = Xamarin.Essentials.Preferences.Get (ConfigurationOverridesKey, null);
			if (string.IsNullOrWhiteSpace (overrides))
				return;

			foreach (var line in overrides.Split ('\n')) {
				// The split limit of 2 means only the first '=' separates path from value, so a
				// value that contains its own '=' stays whole. A line without any '=' gives one
				// part and is skipped.
				var pair = line.Trim ().Split (new [] { '=' }, 2);
				if (pair.Length == 2)
					dictionary.SetItemByPath (pair [0].Trim (), pair [1].Trim ());
			}
		}
	}
}
