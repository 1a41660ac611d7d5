using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Json;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;
using Xunit;

namespace Azure.Tests
{
    public class CardLayoutTests
    {
        // What CardLayoutFactoryManager.Initialize and the registrations do for the placeholder page;
        // the manager itself needs the AppCenter stand-in (issue 5).
        private static CardLayoutStyleFactory LoadPlaceholderStandardStyle()
        {
            var sections = new CustomCreationConverter<ISectionFactory>();
            sections.RegisterCreationType("TwoColumnStandardSection", typeof(TwoColumnStandardSectionFactory));
            sections.RegisterCreationType("MosaicSection", typeof(MosaicSectionFactory));
            var streams = new CustomCreationConverter<ICardStreamFactory>();
            streams.RegisterCreationType("PlaceholderCardStream", typeof(PlaceholderCardStreamFactory));
            var behaviours = new CustomCreationConverter<IPlacementBehaviourFactory>();
            behaviours.RegisterCreationType("StandardPlaceholderCardBehaviour", typeof(StandardPlaceholderCardBehaviourFactory));
            behaviours.RegisterCreationType("StandardCardBehaviour", typeof(StandardCardBehaviourFactory));
            var serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings { Converters = { sections, streams, behaviours } });

            using var reader = new StreamReader(typeof(CardLayout).Assembly.GetManifestResourceStream(App.AssetPaths.DefaultLayoutAssetPath));
            return JObject.Parse(reader.ReadToEnd())["Pages"]["PlaceholderPage"]["LayoutStyles"]["StandardCardLayoutStyle"]
                .ToObject<CardLayoutStyleFactory>(serializer);
        }

        [Theory]
        [InlineData("MobileTwoColumns", 2)]
        [InlineData("TabletFourColumns", 4)]
        public async Task PlaceholderPageFillsTheColumnsOfTheLayoutType(string layoutType, int columns)
        {
            Locator.Instance.Register<IPlaceholderCardStream>(() => new PlaceholderCardStream());
            var info = new CardLayoutStyleInfo("StandardCardLayoutStyle", layoutType, columns, 200);
            var style = LoadPlaceholderStandardStyle();
            var random = new Random(4);

            // BaseContentCardsViewModel.UpdateScreenLayoutAsync, with the placeholder page
            var streams = style.CreateCardStreams(random);
            var cardLayout = style.CreateCardLayout(info, streams, random);
            streams.Reset(info);
            await streams.LoadCardsAsync();
            LayoutChangedEventArgs update = null;
            cardLayout.LayoutUpdated += (sender, e) => update = e;
            cardLayout.RefreshLayout(false);

            Assert.Equal(LayoutChangedAction.Refresh, update.Action);
            var layout = update.NewLayout;
            Assert.Equal(columns, layout.NumColumns);
            Assert.All(Enumerable.Range(0, columns), column => Assert.NotNull(layout.GetCardAt(0, column)));
            Assert.All(layout.Cards, card =>
            {
                var viewModel = Assert.IsType<PlaceHolderCardViewModel>(card.Card);
                Assert.True(card.ColumnIndex + card.Width <= columns);
                Assert.Equal((card.Width, card.Height), (viewModel.ColumnSpan, viewModel.RowSpan));
            });
        }
    }
}
