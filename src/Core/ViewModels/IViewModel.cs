/*
 * Declares a view model with a long unique id, Init taking a data store, StartAsync, OnDestroy and
 * OnTrimMemory, plus property change notifications.
 */
using System.ComponentModel;
using System.Threading.Tasks;

using Shared.Core.Infrastructure.DataStore;

namespace Shared.Core.ViewModels 
{
    public interface IViewModel : INotifyPropertyChanged
    {
        long UniqueId { get; }

        void Init(IDataStore dataStore);
        Task StartAsync();
        void OnDestroy();

        void OnTrimMemory();
    }
}
