/*
 * Checks that the embedded default card layout loads completely and that its placeholder page
 * fills every column of a layout type. The helper builds a CardLayoutFactoryManager as its own
 * comment describes and gives it the layout resource. The theory then compares the page names in
 * the raw JSON with the pages the manager loaded. It builds streams and a card layout for the
 * placeholder page, loads the cards, and captures the layout raised by a forced refresh.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;
using Xunit;

namespace Azure.Tests
{
    public class CardLayoutTests
    {
        /// <summary>
        /// Each call opens a new resource stream, so the manager and the test's own JSON reader
        /// never share a read position.
        /// </summary>
        private static Stream DefaultLayout() => typeof(CardLayout).Assembly.GetManifestResourceStream(App.AssetPaths.DefaultLayoutAssetPath);

        // As the app joins them: the manager's converters, the shared registrations and each plugin's card streams,
        // then DefaultLayout.json.
        private static async Task<CardLayoutFactoryManager> LoadDefaultLayoutAsync()
        {
            var manager = new CardLayoutFactoryManager();
            manager.Initialize();
            CardLayoutFactoryRegistration.RegisterFactories(manager);
            new Plugins.News.PluginSetup().RegisterCardStreamFactories(manager);
            new Plugins.People.PluginSetup().RegisterCardStreamFactories(manager);
            new Plugins.Learning.PluginSetup().RegisterCardStreamFactories(manager);
            new Plugins.Newsletters.PluginSetup().RegisterCardStreamFactories(manager);
            // This runs only after all the factory registrations above, so every factory they add
            // is known when the layouts are read.
            await manager.InitializeLayoutsAsync(DefaultLayout(), null);
            return manager;
        }

        [Theory]
        [InlineData("MobileTwoColumns", 2)]
        [InlineData("TabletFourColumns", 4)]
        public async Task PlaceholderPageFillsTheColumnsOfTheLayoutType(string layoutType, int columns)
        {
            // The factory lambda creates a new PlaceholderCardStream each time it is resolved.
            Locator.Instance.Register<IPlaceholderCardStream>(() => new PlaceholderCardStream());
            var info = new CardLayoutStyleInfo("StandardCardLayoutStyle", layoutType, columns, 200);
            var manager = await LoadDefaultLayoutAsync();
            // A fixed seed keeps the random choices in BuildStreams and BuildCardLayout the same
            // on every run, so a failure repeats.
            var random = new Random(4);

            // every page of the file loads, so every $type in it is registered
            using var reader = new StreamReader(DefaultLayout());
            // Page names are the property names of the top-level Pages object; sorting both sides
            // makes the comparison ignore order.
            var pages = ((JObject)JObject.Parse(reader.ReadToEnd())["Pages"]).Properties().Select(page => page.Name);
            Assert.Equal(pages.OrderBy(name => name), manager.GetLoadedPageNames().OrderBy(name => name));

            // BaseContentCardsViewModel.UpdateScreenLayoutAsync, with the placeholder page
            var streams = manager.BuildStreams("PlaceholderPage", info, random);
            var cardLayout = manager.BuildCardLayout("PlaceholderPage", info, streams, random);
            // The streams are reset for this style info and their cards loaded before the refresh.
            streams.Reset(info);
            await streams.LoadCardsAsync();
            LayoutChangedEventArgs update = null;
            // The handler keeps only the last event; if RefreshLayout raised none synchronously,
            // update stays null and the asserts below throw.
            cardLayout.LayoutUpdated += (sender, e) => update = e;
            cardLayout.RefreshLayout(false);

            Assert.Equal(LayoutChangedAction.Refresh, update.Action);
            var layout = update.NewLayout;
            Assert.Equal(columns, layout.NumColumns);
            // Row 0 must hold a card in every column: with 2 columns, cells (0,0) and (0,1).
            Assert.All(Enumerable.Range(0, columns), column => Assert.NotNull(layout.GetCardAt(0, column)));
            Assert.All(layout.Cards, card =>
            {
                var viewModel = Assert.IsType<PlaceHolderCardViewModel>(card.Card);
                // A card may not run past the last column; in a 4-column layout, a card of width 2
                // can start at column 0, 1 or 2.
                Assert.True(card.ColumnIndex + card.Width <= columns);
                // The card's width and height in the layout must match the view model's ColumnSpan
                // and RowSpan.
                Assert.Equal((card.Width, card.Height), (viewModel.ColumnSpan, viewModel.RowSpan));
            });
        }
    }
}
