/*
 * Maps layout style names to providers of three factories, so a card fragment can get a template
 * selector, a view holder factory and a recycled view pool for the style its CardLayoutStyleInfo
 * names. Providers are registered first and then looked up by info.StyleName on every Get call.
 * The single RecyclerView pool given to the constructor is handed to every pool factory, so all
 * styles act on the same recycled views.
 */
using System;
using System.Collections.Generic;
using AndroidX.RecyclerView.Widget;
using Shared.Android.Controls.RecylerView;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;

namespace Shared.Android.Views.Content
{
    public class CardLayoutFragmentHelperFactory
    {
        private RecyclerView.RecycledViewPool pool;
        /// <summary>
        /// Keys use the dictionary's default string comparison, which is ordinal and
        /// case-sensitive, so lookups must match the registered name exactly.
        /// </summary>
        private Dictionary<string, LayoutFragmentProvider> providers = new Dictionary<string, LayoutFragmentProvider>();

        public CardLayoutFragmentHelperFactory(RecyclerView.RecycledViewPool pool)
        {
            this.pool = pool;
        }

        public void RegisterProvider(string styleName, LayoutFragmentProvider provider)
        {
            ArgumentValidator.ValidateNull(nameof(styleName), styleName);
            ArgumentValidator.ValidateNull(nameof(provider), provider);

            // Indexer assignment means that registering a style name a second time replaces the
            // earlier provider instead of throwing.
            providers[styleName] = provider;
        }

        public IContentCardTemplateSelector GetTemplateSelector(CardLayoutStyleInfo info)
        {
            // A style that was never registered makes the indexer throw KeyNotFoundException. The
            // factory runs on every call, so whether callers get a fresh selector each time
            // depends on the delegate.
            return providers[info.StyleName].CardTemplateSelectorFactory(info);
        }

        public IViewHolderFactory GetViewHolderFactory(CardLayoutStyleInfo info)
        {
            return providers[info.StyleName].ViewHolderFactory(info);
        }

        public IContentCardLayoutRecycledViewPool GetRecycledViewPool(CardLayoutStyleInfo info)
        {
            // The constructor's shared pool is passed along, so the pool wrappers for different
            // styles all act on one RecyclerView pool.
            return providers[info.StyleName].CardLayoutRecycledViewPoolFactory(info, pool);
        }

        /// <summary>
        /// Bundles the three factory delegates for one style. Each is checked in the constructor
        /// and is read-only afterwards.
        /// </summary>
        public class LayoutFragmentProvider
        {
            public LayoutFragmentProvider(
                Func<CardLayoutStyleInfo, IContentCardTemplateSelector> cardTemplateSelectorFactory,
                Func<CardLayoutStyleInfo, IViewHolderFactory> viewHolderFactory,
                Func<CardLayoutStyleInfo, RecyclerView.RecycledViewPool, IContentCardLayoutRecycledViewPool> cardLayoutRecycledViewPoolFactory)
            {
                ArgumentValidator.ValidateNull(nameof(cardTemplateSelectorFactory), cardTemplateSelectorFactory);
                ArgumentValidator.ValidateNull(nameof(viewHolderFactory), viewHolderFactory);
                ArgumentValidator.ValidateNull(nameof(cardLayoutRecycledViewPoolFactory), cardLayoutRecycledViewPoolFactory);

                CardTemplateSelectorFactory = cardTemplateSelectorFactory;
                ViewHolderFactory = viewHolderFactory;
                CardLayoutRecycledViewPoolFactory = cardLayoutRecycledViewPoolFactory;
            }

            public Func<CardLayoutStyleInfo, IContentCardTemplateSelector> CardTemplateSelectorFactory { get; }

            public Func<CardLayoutStyleInfo, IViewHolderFactory> ViewHolderFactory { get; }

            public Func<CardLayoutStyleInfo, RecyclerView.RecycledViewPool, IContentCardLayoutRecycledViewPool> CardLayoutRecycledViewPoolFactory { get; }
        }
    }
}
