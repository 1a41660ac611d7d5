/*
 * Drives the news, people and learning hubs, their collections, newsletters and in-app web pages
 * through AzureDevice commands, asserting on the printed screen text and on what the
 * ContentApiServer recorded (its requests and subscriber emails). Every test starts a fresh server
 * through Server and a device on a fresh data folder, then opens the app through Open, which fails
 * the test if the start crashed. The layout test reads card positions from the screen with Places,
 * whose pattern expects lines of the form "[n] ... @left,top wwidth" indented by four spaces.
 */
using System.Linq;
using System.Text.RegularExpressions;
using ContentApi;
using Device;
using Xunit;

namespace Azure.Tests
{
    /// <summary>The card hubs, collections and web pages through the device (J3-J7, J11, J19, J20).</summary>
    public class CardHubTests
    {
        [Fact]
        public void J3_NewsHubPagesNewestCardsToTheContributingCardRefreshesAndShowsAFollowedTopicsTab()
        {
            using var server = Server();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            // The screen after start is the news hub, with its first page of cards.
            var screen = Open(device);
            Assert.Contains("tabs: *My news | tab 2", screen);
            Assert.Contains("[0] New | Azure Functions Flex Consumption plan is generally available |", screen);
            Assert.Contains("| Azure Updates | ", screen);

            // The first scroll loads the next page, growing the list to 15 items; the second
            // reaches the contributing card, last at index 14.
            Assert.Contains("list: 15 items", device.Execute("scroll"));
            Assert.Contains("[14] Know something we missed? | Contribute", device.Execute("scroll"));
            // The count taken before refresh lets Skip look only at the requests refresh made; it
            // asks for page 1 again and the list drops back to 10 items.
            var requests = server.Requests.Count;
            Assert.Contains("list: 10 items", device.Execute("refresh"));
            Assert.Contains(server.Requests.Skip(requests), r => r.PathAndQuery == "/news/page/1/?");

            device.Execute("tap Topics");
            // Following a topic on the Topics page adds its tab to the news hub, between My news
            // and tab 3.
            device.Execute("tap topicCardAddRemoveIcon");
            Assert.Contains("tabs: *My news | Functions | tab 3", device.Execute("tap News"));
            // The topic tab keeps only that topic's cards, so the AKS card is absent.
            screen = device.Execute("tap Functions");
            Assert.Contains("Durable Functions gets a new storage provider", screen);
            Assert.DoesNotContain("AKS", screen);
        }

        [Fact]
        public void J4_SearchOnTheNewsPeopleAndLearningHubsKeepsTheCardsHoldingAllTheWords()
        {
            using var server = Server();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Open(device);
            device.Execute("tap tab 2");
            // Search on tab 2 ignores case and needs every word: "FUNCTIONS flex" leaves one card.
            var screen = device.Execute("type search_input FUNCTIONS flex");
            Assert.Contains("list: 1 items", screen);
            Assert.Contains("[0] Azure Functions Flex Consumption plan is generally available", screen);
            // Input of spaces only gives no cards at all rather than every card.
            Assert.Contains("list: 0 items", device.Execute("type search_input  "));

            device.Execute("tap People");
            device.Execute("tap tab 3");
            screen = device.Execute("type search_input bruno kubernetes");
            Assert.Contains("list: 1 items", screen);
            Assert.Contains("[0] Bruno Costa", screen);
            // When no card holds all the words, the list is replaced by the empty-content message.
            Assert.Contains("#errorMessageTextView \"No content available.\"", device.Execute("type search_input bruno python"));

            device.Execute("tap Learning");
            device.Execute("tap tab 3");
            screen = device.Execute("type search_input durable functions");
            Assert.Contains("list: 1 items", screen);
            Assert.Contains("[0] Orchestrate workflows with Durable Functions", screen);
        }

        [Fact]
        public void J5_PeopleCollectionOpensWithItsMembersAndSharesItsUrl()
        {
            using var server = Server();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Open(device);
            device.Execute("tap People");
            Assert.Contains("[1] Cloud Advocates | Developer advocates", device.Execute("tap Collections"));

            // Tapping a collection opens its own activity, titled with its name and listing its 6
            // members.
            var screen = device.Execute("tap Azure MVPs");
            Assert.StartsWith("PeopleCollectionActivity", screen);
            Assert.Contains("#textActionBarTitle \"Azure MVPs\"", screen);
            Assert.Contains("list: 6 items", screen);
            Assert.Contains("[0] Elena Novak |", screen);

            // Edit is offered on first-party pages only
            Assert.Contains("popup menu: Share\n", device.Execute("tap moreActionsButton"));
            Assert.Contains("android.intent.action.SEND text \"https://example.org/people/collections/azure-mvps\"", device.Execute("menu Share"));

            // a theme change recreates the collection under the settings page; it keeps its views
            device.Execute("open chrome://settings");
            device.Execute("tap Dark theme");
            // Back from the settings page returns to the recreated collection, still titled.
            Assert.Contains("#textActionBarTitle \"Azure MVPs\"", device.Execute("back"));
        }

        [Fact]
        public void J6_LearningPathOpensWithItsResourcesAndSharesItsUrl()
        {
            using var server = Server();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Open(device);
            device.Execute("tap Learning");
            device.Execute("tap Learning paths");

            // A learning path opens in its own activity, with "Learning / name" as its heading and
            // its 4 resources listed.
            var screen = device.Execute("tap Serverless developer path");
            Assert.StartsWith("LearningPathActivity", screen);
            Assert.Contains("#collectionUrlTextView \"Learning / Serverless developer path\"", screen);
            Assert.Contains("list: 4 items", screen);
            Assert.Contains("[0] Create your first function app |", screen);

            device.Execute("tap moreActionsButton");
            Assert.Contains("android.intent.action.SEND text \"https://learn.example.org/paths/serverless-developer\"", device.Execute("menu Share"));
        }

        [Fact]
        public void J7_NewsletterCardsAndTheBannerSubscribesAnEmailOnTheContentApi()
        {
            using var server = Server();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Open(device);
            device.Execute("tap More");
            var screen = device.Execute("tap Newsletters");
            Assert.Contains("NewslettersFragment", screen);
            Assert.Contains("[0] Azure Weekly #212: Flex Consumption goes GA", screen);

            // Newsletters are reached through the More tab; the email typed into the banner is
            // sent by Subscribe.
            device.Execute("type emailInput reader@example.org");
            screen = device.Execute("tap Subscribe");
            Assert.DoesNotContain("#emailInput", screen);
            // After a subscribe the banner's email input is gone, and the server recorded that one
            // email and no other.
            Assert.Equal(new[] { "reader@example.org" }, server.SubscriberEmails);
        }

        [Fact]
        public void J11_AnUnclaimedCardOpensItsPageInTheAppWithReloadShareBrowserAndAddContent()
        {
            using var server = Server();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Open(device);
            // A card with no page of its own in the app loads its AMP address in a web view.
            var screen = device.Execute("tap AKS adds automatic node OS patching");
            Assert.StartsWith("WebContentActivity", screen);
            Assert.Contains("web page loaded: https://cloudweekly.example.com/amp/news-02", screen);
            Assert.Contains("popup menu: Reload | Share | Open in browser | Add content", device.Execute("tap More_Actions"));
            // Reload loads the same AMP address again.
            Assert.Contains("web page loaded: https://cloudweekly.example.com/amp/news-02", device.Execute("menu Reload"));
            device.Execute("tap More_Actions");
            // Open in browser sends the card's plain address, not the AMP one, in a VIEW intent.
            Assert.Contains("sent outside the app: android.intent.action.VIEW https://cloudweekly.example.com/news-02", device.Execute("menu Open in browser"));

            // the contributing page is first-party: chromeless, in the app's theme
            device.Execute("back");
            // Two scrolls bring the contributing card, last on the list, onto the screen.
            device.Execute("scroll");
            device.Execute("scroll");
            screen = device.Execute("tap Contribute");
            // The loaded address carries an explicit port 443 and the chromeless mode and theme in
            // its query, while Share and Add content below use the address without the port.
            Assert.Matches("web page loaded: https://newsapp.example:443/azure/contributing\\?.*&mode=chromeless&theme=(dark|light)\n", screen);
            device.Execute("tap More_Actions");
            Assert.Contains("SEND text \"https://newsapp.example/azure/contributing?", device.Execute("menu Share"));
            device.Execute("tap More_Actions");
            Assert.Contains("VIEW https://newsapp.example/azure/contributing?mode=chromeless&theme=", device.Execute("menu Add content"));
        }

        [Fact]
        public void J19_CardsAreLaidOutInTwoColumnsOnAPhoneAndSixOnATablet()
        {
            using var server = Server();
            using (var phone = new AzureDevice(server.Prefix, AppDataFolder.UseFresh(), "phone"))
            {
                // phone cards span both columns: one card a row, the width of the screen less its margins
                var cards = Places(Open(phone));
                Assert.True(cards.Count >= 2);
                // Every card on the phone has the same left edge and width.
                Assert.All(cards, card => Assert.Equal((19, 371), (card.Left, card.Width)));
            }

            using (var tablet = new AzureDevice(server.Prefix, AppDataFolder.UseFresh(), "tablet"))
            {
                // six columns of 213 dp, cards two columns wide: three cards in the first row
                var firstRow = Places(Open(tablet)).Where(card => card.Top == 10).ToList();
                // The first row (top 10) holds three cards whose left edges step by 420: each is
                // 400 wide with 20 between them.
                Assert.Equal(new[] { 20, 440, 860 }, firstRow.Select(card => card.Left));
                Assert.All(firstRow, card => Assert.Equal(400, card.Width));
            }
        }

        [Fact]
        public void J20_CardImagesAreRequestedAtTheirOwnUrlOrThroughTheImageCache()
        {
            using var server = Server();
            using var device = new AzureDevice(server.Prefix, AppDataFolder.UseFresh());
            Open(device);
            var screen = device.Execute("tap People");
            // The count comes first, then the person's image at the server's own URL, then an
            // image-cache URL named by 32 hex digits.
            Assert.Matches("images requested: \\d+ \\(" + Regex.Escape(server.Prefix + "images/person1.png")
                + ", https://images\\.newsapp\\.example/microsoft-azure-images/[0-9a-f]{32}\\.jpg", screen);
        }

        /// <summary>
        /// The caller disposes of the started server, through its using declaration.
        /// </summary>
        private static ContentApiServer Server()
        {
            var server = new ContentApiServer(DownloadTests.FreeLoopbackPrefix());
            server.Start();
            return server;
        }

        /// <summary>
        /// Starts the app through DeepLinkTests.Start and returns the screen as last printed, after
        /// checking that the start did not crash.
        /// </summary>
        private static string Open(AzureDevice device)
        {
            DeepLinkTests.Start(device);
            Assert.DoesNotContain("crash:", device.Screen);
            return device.Screen;
        }

        /// <summary>
        /// Each match gives a card's left, top and width in screen order; top may be negative, for
        /// a card scrolled partly above the top edge.
        /// </summary>
        private static System.Collections.Generic.List<(int Left, int Top, int Width)> Places(string screen) =>
            Regex.Matches(screen, @"^    \[\d+\] .* @(\d+),(-?\d+) w(\d+)$", RegexOptions.Multiline)
                .Select(m => (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value))).ToList();
    }
}
