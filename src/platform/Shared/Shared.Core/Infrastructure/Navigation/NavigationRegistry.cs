using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Core.ViewModels;

namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Registry for the ViewModel-to-View mappings that the app should honor
    /// </summary>
    public sealed class NavigationRegistry
    {
        /// <summary>
        /// Each viewmodel type maps to one view, but several viewmodel types may share the same
        /// view type.
        /// </summary>
        readonly Dictionary<Type, Type> viewModelToViewTypes = new Dictionary<Type, Type>();

        /// <summary>
        /// Maps a viewmodel type with a view type
        /// </summary>
        public void RegisterNavigation<TViewModel, TView>()
            where TViewModel : IViewModel
            where TView : IViewWithViewModel
        {
            // Registering the same viewmodel type again replaces its earlier view without error.
            viewModelToViewTypes[typeof(TViewModel)] = typeof(TView);
        }

        /// <summary>
        /// Returns the view type for a given viewmodel type
        /// </summary>
        public Type ResolveViewType(Type viewModelType)
        {
            // An unregistered type yields null rather than an exception.
            viewModelToViewTypes.TryGetValue(viewModelType, out var viewType);

            return viewType;
        }

        /// <summary>
        /// Checks if a viewmodel type is registered
        /// </summary>
        public bool IsViewModelTypeRegistered(Type viewModelType)
        {
            return viewModelToViewTypes.Keys.Contains(viewModelType);
        }

        /// <summary>
        /// Checks if a view type is registered
        /// </summary>
        public bool IsViewTypeRegistered(Type viewType)
        {
            // Scans every registration, so the cost grows with the number of mappings.
            return viewModelToViewTypes.Values.Contains(viewType);
        }

        /// <summary>
        /// Finds the view model type from the view type.
        /// </summary>
        /// <returns>The view model type for view or null if not found.</returns>
        /// <param name="viewType">View type.</param>
        public Type FindViewModelTypeForViewType(Type viewType)
        {
            // When several viewmodels share this view, whichever the dictionary enumerates first
            // wins, and that order is not guaranteed.
            Type type = null;
            foreach (var pair in viewModelToViewTypes)
            {
                if (pair.Value == viewType)
                {
                    type = pair.Key;
                    break;
                }
            }
            return type;
        }
    }
}
