/*
 * Carries objects across Bundle save and restore by keeping only a key string in the Bundle. The
 * object itself goes into the IDataStore resolved from the Locator. PersistObject registers it
 * under "persistedObj_" plus its id. RetrieveObject reads that key back and passes it to the
 * store's Remove. The view model pair uses one fixed bundle key.
 */
using Android.OS;
using AndroidX.Fragment.App;
using System.Collections.Generic;
using System.Text;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class BundleExtensions
	{
		private const string ViewModelPersistenceKey = "ViewModelPersistenceKey";

		public static void PersistObject(this Bundle bundle, string bundleKey, object obj, string objId)
		{
			// With a null bundle or object, nothing is written to the bundle or the store.
			if (bundle == null || 
				obj == null)
			{
				return;
			}
			// Example: objId "42" gives the key "persistedObj_42", which is stored in the bundle
			// and used in the store.
			var keyId = "persistedObj_" + objId;

			bundle.PutString(bundleKey, keyId);
			var dataStore = Locator.Instance.Resolve<IDataStore>();
			dataStore.Register(keyId, obj);
		}

		public static T RetrieveObject<T>(this Bundle bundle, string bundleKey) where T : class
		{
			var viewModelKey = bundle?.GetString(bundleKey);
			// Covers a null bundle, a missing key and an empty key alike, all returning null
			// without touching the store.
			if (string.IsNullOrWhiteSpace(viewModelKey))
			{
				return null;
			}
			var dataStore = Locator.Instance.Resolve<IDataStore>();
			return dataStore.Remove<T>(viewModelKey);
		}

		#region ViewModelStorage

		/// <summary>
		/// All view models share one bundle key, so a second call on the same bundle replaces the
		/// first key.
		/// </summary>
		public static void PersistViewModel(this Bundle bundle, object viewModel, string viewModelId)
		{
			bundle.PersistObject(ViewModelPersistenceKey, viewModel, viewModelId);
		}

		public static TViewModel RetrieveViewModel<TViewModel>(this Bundle bundle) where TViewModel : class
		{
			return bundle.RetrieveObject<TViewModel>(ViewModelPersistenceKey);
		}
		#endregion
	}
}
