/*
 * Protocol dispatcher bound to one view model type. Dispatch ignores the protocol parts and
 * returns the result of asking the Locator's INavigator to navigate to that type.
 */
using System;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;

namespace Shared.Android.Infrastructure.Navigation.Dispatchers
{
	public class ViewModelDispatcher : IProtocolDispatcher
	{
		private readonly Type viewModelType;

		public ViewModelDispatcher(Type viewModelType)
		{
			this.viewModelType = viewModelType;
		}

		public bool Dispatch(ProtocolParts parameters)
		{
			return Locator.Instance.Resolve<INavigator>().NavigateTo(
				viewModelType);
		}
	}
}
