using System.Threading.Tasks;
using Shared.Core.Infrastructure.Configuration.Manifest;
using Shared.Core.Infrastructure.Localization;

namespace Shared.Core.Infrastructure.Configuration
{
	public sealed class PrebuiltDictionaryConfigurationManager : IConfigurationManager
	{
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

				Manifest = new AppManifest (dictionary.GetDictionary ("Manifest"));
				this.Custom = dictionary.GetDictionary ("Custom");

				IsInitialized = true;
			}
		}
	}
}
