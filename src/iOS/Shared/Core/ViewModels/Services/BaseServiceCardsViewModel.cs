/*
 * Base view model that builds one card per service, in the services manager's order, and shows
 * them in Cards. StartAsync marks the view busy, builds the cards, swaps them in with a single
 * ReplaceAll, and on failure records the error in ErrorContext with a retry that runs StartAsync
 * again. The busy mark is always released in finally. After OnDestroy, StartAsync stops either
 * before loading or before replacing the cards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Services;
using Shared.Core.Models;

namespace Shared.Core.ViewModels.Services
{
	public abstract class BaseServiceCardsViewModel : BaseViewModel, IServiceCardsViewModel, ITitleProvider
	{
		private bool isDestroyed;

		protected readonly IConfigurationManager configurationManager;
		protected readonly IServicesManager servicesManager;

		protected BaseServiceCardsViewModel(IConfigurationManager configurationManager,
			IServicesManager servicesManager)
		{
			this.configurationManager = configurationManager;
			this.servicesManager = servicesManager;

			Cards = new ObservableCollectionWithRange<ServiceCardViewModel>();
		}

		public string Title { get; protected set; }

		public string Description { get; protected set; }

		public ObservableCollectionWithRange<ServiceCardViewModel> Cards { get; }

		public override async Task StartAsync()
		{
			if (isDestroyed)
			{
				return;
			}

			var busy = BusyContext.SetBusy();
			try
			{
				var cards = await GetCardsAsync();

				// Checked again after the await, because OnDestroy may run while the cards load;
				// in that case the new cards are dropped.
				if (isDestroyed)
				{
					return;
				}

				Cards.ReplaceAll(cards);

				// Clears any earlier error, for example after a retry succeeds.
				ErrorContext.Reset();
			}
			catch (Exception ex)
			{
				ErrorContext.SetError(
					ex,
					() => Task.Run(() => StartAsync()).LogAndContinueOnFaulted(),
					true);
			}
			finally
			{
				busy.Done();
			}
		}

		public override void OnDestroy()
		{
			isDestroyed = true;

			base.OnDestroy();
		}

		protected abstract void UpdateCards(IList<ServiceCardViewModel> newCards);

		protected async Task<IList<ServiceCardViewModel>> GetCardsAsync()
		{
			// Although the method is marked async, it never awaits, so it runs synchronously and
			// its exceptions surface when its task is awaited.
			var services = servicesManager.GetOrderedServices();
			var cards = new List<ServiceCardViewModel>();

			foreach (var service in services)
			{
				// Each card is a new instance from Locator, so ServiceCardViewModel must be
				// registered there.
				ServiceCardViewModel card = Locator.Instance.Resolve<ServiceCardViewModel>();

				card.Init(service);

				cards.Add(card);
			}

			return cards;
		}

		private async Task UpdateCardsAync()
		{
			UpdateCards(await GetCardsAsync());
		}

		public void OnResume()
		{
		}

		public void OnPause()
		{
		}
	}
}
