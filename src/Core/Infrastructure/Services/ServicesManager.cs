using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Json;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Services
{
    /// <summary>
    /// The app's services (news, people, learning and newsletters), each with the hub view model that shows it and
    /// the plugin setup that recognises its URLs. The user's order is kept in settings; the first three services are
    /// pinned to the tabs.
    /// </summary>
    public class ServicesManager : IServicesManager
    {
        private const string ServicesContainerName = "services";
        private const string ServicesOrderKey = "order";
        private const int PinnedServicesCount = 3;

        private readonly IList<ServiceDefinition> services;
        private readonly CrossSettingsContainer servicesContainer;

        /// <summary>
        /// Fired when a reorder changes the pinned services
        /// </summary>
        public event EventHandler<PinnedServicesChangedEventArgs> PinnedServicesChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServicesManager" /> class.
        /// </summary>
        public ServicesManager(IStrings strings)
        {
            services = new List<ServiceDefinition>
            {
                CreateService(strings, "news", "News", typeof(Plugins.News.ViewModels.NewsHubViewModel), new Plugins.News.PluginSetup()),
                CreateService(strings, "people", "People", typeof(Plugins.People.ViewModels.PeopleHubViewModel), new Plugins.People.PluginSetup()),
                CreateService(strings, "learning", "Learning", typeof(Plugins.Learning.ViewModels.LearningHubViewModel), new Plugins.Learning.PluginSetup()),
                CreateService(strings, "newsletters", "Newsletters", typeof(Plugins.Newsletters.ViewModels.NewslettersHubViewModel), new Plugins.Newsletters.PluginSetup()),
            };

            servicesContainer = new CrossSettingsContainer(ServicesContainerName);
        }

        /// <summary>
        /// Returns the services in the user's order; services the order does not name follow in their default order
        /// </summary>
        public IList<ServiceDefinition> GetOrderedServices()
        {
            var order = GetServicesOrder();

            return services
                .OrderBy(service =>
                {
                    var index = Array.IndexOf(order, service.Id);
                    return index < 0 ? int.MaxValue : index;
                })
                .ToList();
        }

        /// <summary>
        /// Gets the service whose hub is the view model type, or null
        /// </summary>
        public ServiceDefinition GetService(Type viewModelType)
        {
            return services.FirstOrDefault(service => service.ViewModelType == viewModelType);
        }

        /// <summary>
        /// Moves a service after another one (to the top without one) and keeps the order
        /// </summary>
        public async Task ReorderServicesAsync(string serviceIdToMove, string serviceIdToMoveAfter = null)
        {
            var orderedServices = GetOrderedServices();
            var pinnedServices = orderedServices.Take(PinnedServicesCount).ToList();

            var servicesOrder = orderedServices.Select(service => service.Id).ToList();
            if (!servicesOrder.Remove(serviceIdToMove))
            {
                return;
            }

            var insertLocation = serviceIdToMoveAfter == null ? -1 : servicesOrder.IndexOf(serviceIdToMoveAfter);
            insertLocation++;

            servicesOrder.Insert(insertLocation, serviceIdToMove);
            servicesContainer.AddOrUpdateValue(ServicesOrderKey, JsonNetSerializer.SerializeObject(servicesOrder));

            var newPinnedServices = GetOrderedServices().Take(PinnedServicesCount).ToList();
            if (!newPinnedServices.SequenceEqual(pinnedServices))
            {
                PinnedServicesChanged?.Invoke(this, new PinnedServicesChangedEventArgs(newPinnedServices));

                if (Locator.Instance.TryResolve<IAnalyticsManager>(out var analyticsManager))
                {
                    analyticsManager.TrackChangePinnedServicesEvent(newPinnedServices.Select(service => service.Name).ToList());
                }
            }
        }

        /// <summary>
        /// Asks each service's plugin whether it shows the URL, and with which view model
        /// </summary>
        public bool CanHandleUrl(string url, out Type viewModelType)
        {
            foreach (var service in GetOrderedServices())
            {
                if (service.Setup.CanHandleUrl(url, out viewModelType))
                {
                    return true;
                }
            }

            viewModelType = null;
            return false;
        }

        private string[] GetServicesOrder()
        {
            try
            {
                var json = servicesContainer.GetValueOrDefault(ServicesOrderKey, null as string);
                return string.IsNullOrEmpty(json) ? new string[0] : JsonNetSerializer.DeserializeObject<string[]>(json) ?? new string[0];
            }
            catch
            {
                return new string[0];
            }
        }

        private static ServiceDefinition CreateService(IStrings strings, string id, string automationId, Type viewModelType, IPluginSetup setup)
        {
            return new ServiceDefinition
            {
                Id = id,
                Name = strings.GetString(id + "_service_name"),
                ShortName = strings.GetString(id + "_service_short_name"),
                Description = strings.GetString(id + "_service_description"),
                Glyph = "Service_" + automationId,
                AutomationId = automationId,
                ViewModelType = viewModelType,
                Setup = setup
            };
        }
    }
}
