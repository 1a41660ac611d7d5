/*
 * Card view model for one ServiceDefinition. Its display properties read straight from the service
 * and return null until Init is called. Init also creates the command that navigates to the
 * service's view-model type.
 */
using System.Windows.Input;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Models;

namespace Shared.Core.ViewModels.Services
{
	public class ServiceCardViewModel : BaseViewModel, ICardWithUrlNavigation
	{
		private readonly INavigator navigator;

		public ServiceCardViewModel(INavigator navigator)
		{
			this.navigator = navigator;
		}

		public ServiceDefinition Service { get; private set; }

		public string Title
		{
			get { return Service?.Name; }
		}

		public string Description
		{
			get { return Service?.Description; }
		}

		public string Glyph
		{
			get { return Service?.Glyph; }
		}

		public string ImageUrl
		{
			get { return Service?.ImageUrl; }
		}

		public bool ShowImage
		{
			// ShowImage is true only when the service has a non-empty image URL.
			get { return !string.IsNullOrEmpty(ImageUrl); }
		}

		public bool ShouldOpenInExternalBrowser { get; set; }

		public void Init(ServiceDefinition service)
		{
			Service = service;

			// NavigateToCommand is null before Init, and each call to Init replaces it.
			NavigateToCommand = new RelayCommand(() => NavigateToUrl());
		}

		public ICommand NavigateToCommand { get; private set; }

		public bool NavigateToUrl()
		{
			// Service must have been set by Init, or this throws. The card's class name is passed
			// as the last argument.
			return navigator.NavigateTo(Service.ViewModelType, null, null, true, nameof(ServiceCardViewModel));
		}
	}
}
