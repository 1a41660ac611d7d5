/*
 * Service card list that sets a localized title and description and passes drag reordering to the
 * services manager.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Services;

namespace Shared.Core.ViewModels.Services
{
	public class ServiceCardsViewModel : BaseServiceCardsViewModel
	{
		public ServiceCardsViewModel(IStrings strings,
			IConfigurationManager configurationManager,
			IServicesManager servicesManager)
			: base(configurationManager, servicesManager)
		{
			Title = strings.GetString("services_title");
			Description = strings.GetString("services_description");
		}

		protected override void UpdateCards(IList<ServiceCardViewModel> newCards)
		{
		}

		public void ReorderCards(ServiceCardViewModel sourceCard, ServiceCardViewModel afterCard)
		{
			// Starts the reorder on a thread-pool task and does not wait for it, so the caller
			// returns at once. A null card sends a null Id, and failures go to
			// LogAndContinueOnFaulted instead of reaching the caller.
			Task.Run(() => servicesManager.ReorderServicesAsync(sourceCard?.Service.Id, afterCard?.Service.Id))
				.LogAndContinueOnFaulted();
		}
	}
}
