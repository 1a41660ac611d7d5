/*
 * Builds a fixed configuration tree for the ja-jp market and hands it out in parsed form, building
 * it at most once per instance unless parsing fails. GetDictionary checks the cached field and
 * calls InitializeDictionary only while that field is null. InitializeDictionary assembles one
 * nested BinaryConfigurationFileItem literal and stores whatever
 * DictionaryConfigurationItem.ParseItem returns for it. The tree has two top-level sections:
 * Manifest, holding data-source endpoints, networking numbers and feature switches, and Custom,
 * holding app strings, nested settings groups and the market code. Every value is written into the
 * literal below, so changing a setting means editing that literal.
 */
namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Holds no state besides the cached result, so two instances of this class each build and keep
    /// their own parsed tree.
    /// </summary>
    public class PrebuiltDictionary_ja_jp
    {
        /// <summary>
        /// Stays null until the first GetDictionary call finishes InitializeDictionary without an
        /// exception; after that it holds the parsed tree that every later call returns.
        /// </summary>
        private DictionaryConfigurationItem dictionary;

        /// <summary>
        /// Returns the parsed configuration, building it on first use. The first call pays for
        /// constructing the whole literal and parsing it. Later calls on the same instance skip
        /// both and return the same reference that is stored in the field.
        /// </summary>
        public DictionaryConfigurationItem GetDictionary()
        {
            // The null test is the only guard against rebuilding. If InitializeDictionary throws,
            // the field keeps its null value and the next call tries again. If ParseItem ever
            // returned null, the next call would also rebuild.
            if(dictionary == null) {
                // Runs InitializeDictionary for its side effect on the field; the method returns
                // nothing, so the value read on the next line comes from the field it has just
                // set.
                InitializeDictionary();
            }

            // Returns the field itself rather than a copy, so every caller of this instance shares
            // one object.
            return dictionary;
        }

        /// <summary>
        /// Private and reached only through GetDictionary. Each run builds a fresh literal tree and
        /// overwrites the field, so calling it again would replace the cached object that earlier
        /// callers already hold.
        /// </summary>
        private void InitializeDictionary()
        {
            // The root node is a Dictionary with HasKey false, since nothing names it. Every node
            // in this literal sets all seven properties. Only the value field that matches its
            // Type ever holds a non-default value; the others stay null, 0 or false. Leaf nodes
            // have ChildItems null, while containers get an array. The root's array holds exactly
            // two children, Manifest and Custom.
            var result = new BinaryConfigurationFileItem
            {
                Type = ItemType.Dictionary,
                Key = string.Empty,
                HasKey = false,
                StringValue = null,
                Int32Value = 0,
                BoolValue = false,
                ChildItems = new[]
                {
                    new BinaryConfigurationFileItem
                    {
                        // Manifest groups three dictionaries: DataSources for request endpoints,
                        // Networking for numeric transport settings and Features for on/off
                        // switches. Keys such as "Type", "URLTemplate" and "Enabled" repeat many
                        // times below, but only ever in different parents, so each key is unique
                        // among its siblings.
                        Type = ItemType.Dictionary,
                        Key = "Manifest",
                        HasKey = true,
                        StringValue = null,
                        Int32Value = 0,
                        BoolValue = false,
                        ChildItems = new[]
                        {
                            new BinaryConfigurationFileItem
                            {
                                // DataSources holds eleven endpoint entries. Each entry is a
                                // Dictionary with the same two String children, "Type" and
                                // "URLTemplate", in that order. A lookup therefore takes the path
                                // Manifest → DataSources → endpoint name → "URLTemplate".
                                Type = ItemType.Dictionary,
                                Key = "DataSources",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = new[]
                                {
                                    new BinaryConfigurationFileItem
                                    {
                                        // TopicsEndpoint's template is a complete address with no
                                        // brace tokens, so it can be used as written. The same is
                                        // true of the Sponsorships and Newsletters entries that
                                        // follow.
                                        Type = ItemType.Dictionary,
                                        Key = "TopicsEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // "GET" is the Type value for every endpoint in
                                                // DataSources; none of the eleven entries uses
                                                // anything else.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/topics/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "SponsorshipsEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // SponsorshipsEndpoint pairs the same Type value
                                                // with a template whose last fixed segment is
                                                // "today/". Like Topics, it contains no brace
                                                // tokens.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/sponsorships/today/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "NewslettersEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // NewslettersEndpoint is the third and last entry
                                                // whose template has no placeholders. The remaining
                                                // entries in DataSources depend on values that are
                                                // not known here.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/newsletters/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "NewsEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // NewsEndpoint is the first template that contains
                                                // the brace tokens {Path} and {Page}. This class
                                                // never replaces them, so they reach the parsed
                                                // dictionary as literal text inside the string.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/news/{Path}/page/{Page}/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "LearningEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // LearningEndpoint has the same shape as News: a
                                                // fixed prefix, then {Path}, then "/page/{Page}/".
                                                // Seven entries in DataSources share this pattern:
                                                // News, Learning, People, Companies, FutureEvents,
                                                // PastEvents and Events.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/learning/{Path}/page/{Page}/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "PeopleEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // PeopleEndpoint follows the {Path}/page/{Page}
                                                // pattern. Only the leading fixed segment of the
                                                // template differs from its neighbours.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/people/{Path}/page/{Page}/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "CompaniesEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // CompaniesEndpoint uses the same token pair. A
                                                // template edited here must keep the exact token
                                                // spelling, including letter case, wherever the two
                                                // tokens appear.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/companies/{Path}/page/{Page}/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "FutureEventsEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // FutureEventsEndpoint places a fixed "future"
                                                // segment after "events/" and before {Path}. Its key
                                                // and the "past" one below differ only in that
                                                // segment of their templates.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/events/future/{Path}/page/{Page}/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "PastEventsEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // PastEventsEndpoint mirrors FutureEvents, with
                                                // "past" in place of "future"; the rest of the
                                                // template is identical.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/events/past/{Path}/page/{Page}/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "EventsEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // EventsEndpoint has neither "future" nor "past" in
                                                // its template, so {Path} follows "events/"
                                                // directly.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"https://rapidapi.p.rapidapi.com/events/{Path}/page/{Page}/",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "UrlEndpoint",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // UrlEndpoint's whole template is the single token
                                                // {Url}. It has no fixed host or path, so the full
                                                // address has to come from whatever value fills that
                                                // token.
                                                Type = ItemType.String,
                                                Key = "Type",
                                                HasKey = true,
                                                StringValue = @"GET",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.String,
                                                Key = "URLTemplate",
                                                HasKey = true,
                                                StringValue = @"{Url}",
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    }
                                }
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.Dictionary,
                                Key = "Networking",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = new[]
                                {
                                    new BinaryConfigurationFileItem
                                    {
                                        // Networking holds three Int32 leaves: Timeout 10,
                                        // RetryCount 0 and RetryDelay 5. No unit is stated for any
                                        // of them. RetryCount's 0 matches the default every
                                        // non-Int32 node carries in Int32Value, so only its Type
                                        // marks it as a real setting.
                                        Type = ItemType.Int32,
                                        Key = "Timeout",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 10,
                                        BoolValue = false,
                                        ChildItems = null
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Int32,
                                        Key = "RetryCount",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = null
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Int32,
                                        Key = "RetryDelay",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 5,
                                        BoolValue = false,
                                        ChildItems = null
                                    }
                                }
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.Dictionary,
                                Key = "Features",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = new[]
                                {
                                    new BinaryConfigurationFileItem
                                    {
                                        // Each feature is a Dictionary holding a single Bool child
                                        // named "Enabled", not a bare Bool. Reading a switch
                                        // therefore takes three key steps below Manifest, for
                                        // example Features → PromptToRate → Enabled.
                                        Type = ItemType.Dictionary,
                                        Key = "TopicPromoCards",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // TopicPromoCards is the only feature here whose
                                                // Enabled is false. Because false is also the value
                                                // every non-Bool node holds in BoolValue, the Bool
                                                // Type is what makes this an explicit "off".
                                                Type = ItemType.Bool,
                                                Key = "Enabled",
                                                HasKey = true,
                                                StringValue = null,
                                                Int32Value = 0,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "PromptToRate",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // PromptToRate is switched on: its Enabled leaf
                                                // carries BoolValue true.
                                                Type = ItemType.Bool,
                                                Key = "Enabled",
                                                HasKey = true,
                                                StringValue = null,
                                                Int32Value = 0,
                                                BoolValue = true,
                                                ChildItems = null
                                            }
                                        }
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Dictionary,
                                        Key = "WelcomeExperience",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // WelcomeExperience is also switched on. Two of the
                                                // three features in this tree are enabled.
                                                Type = ItemType.Bool,
                                                Key = "Enabled",
                                                HasKey = true,
                                                StringValue = null,
                                                Int32Value = 0,
                                                BoolValue = true,
                                                ChildItems = null
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    },
                    new BinaryConfigurationFileItem
                    {
                        Type = ItemType.Dictionary,
                        Key = "Custom",
                        HasKey = true,
                        StringValue = null,
                        Int32Value = 0,
                        BoolValue = false,
                        ChildItems = new[]
                        {
                            new BinaryConfigurationFileItem
                            {
                                // Custom mixes flat String leaves with nested Dictionary groups
                                // and a final Market string. ExcludedTopics is typed String yet
                                // has a null StringValue, so it is present but carries no text.
                                // ImageCacheUrl contains a {0} composite-format slot of the kind
                                // string.Format fills, and nothing here fills it.
                                // FirstPartyUrlPattern is a verbatim string, so its backslashes
                                // reach any regex engine unchanged. In it, \. matches a literal
                                // dot, the parenthesised alternation accepts one of three host
                                // names, and .* accepts any remainder after the slash.
                                Type = ItemType.String,
                                Key = "PrivacyStatementLink",
                                HasKey = true,
                                StringValue = @"https://publisher.example/privacy-policy",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "AppTopic",
                                HasKey = true,
                                StringValue = @"Azure",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "ExcludedTopics",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "DefaultTheme",
                                HasKey = true,
                                StringValue = @"Dark",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "GitHubRepository",
                                HasKey = true,
                                StringValue = @"https://github.com/publisher-org/azure",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "ImageCacheUrl",
                                HasKey = true,
                                StringValue = @"https://images.example/microsoft-azure-images/{0}.jpg",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "FirstPartyUrlPattern",
                                HasKey = true,
                                StringValue = @"https:\/\/(publisher\.example|publisher-org\.github\.io|images\.example)\/.*",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "FeedbackReportUrl",
                                HasKey = true,
                                StringValue = @"https://publisher.example/azure/contributing/",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "ContributingUrl",
                                HasKey = true,
                                StringValue = @"https://publisher.example/azure/contributing",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "RapidApiHost",
                                HasKey = true,
                                StringValue = @"azure3.p.rapidapi.com",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "RapidApiKey",
                                HasKey = true,
                                StringValue = @"YOUR_RAPIDAPI_KEY",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.Dictionary,
                                Key = "NewsConfiguration",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = new[]
                                {
                                    new BinaryConfigurationFileItem
                                    {
                                        // NewsConfiguration holds two Bool leaves,
                                        // SeparateTodayNews and ShowFakeNews. Both are false, so
                                        // each is distinguished from an unset BoolValue only by
                                        // its Bool Type.
                                        Type = ItemType.Bool,
                                        Key = "SeparateTodayNews",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = null
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Bool,
                                        Key = "ShowFakeNews",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = null
                                    }
                                }
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.Dictionary,
                                Key = "NewsletterConfiguration",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = new[]
                                {
                                    new BinaryConfigurationFileItem
                                    {
                                        // NewsletterConfiguration mixes two String leaves,
                                        // CreateSubscriberEndpoint and APIKey, with a List node,
                                        // ListIds. It is the only group in this tree that contains
                                        // a List.
                                        Type = ItemType.String,
                                        Key = "CreateSubscriberEndpoint",
                                        HasKey = true,
                                        StringValue = @"https://publisher.example/wp-json/wp/v2/wpo_mailster",
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = null
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.String,
                                        Key = "APIKey",
                                        HasKey = true,
                                        StringValue = @"YOUR_NEWSLETTER_API_KEY",
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = null
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.List,
                                        Key = "ListIds",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 0,
                                        BoolValue = false,
                                        ChildItems = new[]
                                        {
                                            new BinaryConfigurationFileItem
                                            {
                                                // ListIds is a List whose elements are unnamed Int32
                                                // nodes with HasKey false, like the root. Their
                                                // order in the array is the list order, so the
                                                // values read back as 1 then 7.
                                                Type = ItemType.Int32,
                                                Key = @"",
                                                HasKey = false,
                                                StringValue = null,
                                                Int32Value = 1,
                                                BoolValue = false,
                                                ChildItems = null
                                            },
                                            new BinaryConfigurationFileItem
                                            {
                                                Type = ItemType.Int32,
                                                Key = @"",
                                                HasKey = false,
                                                StringValue = null,
                                                Int32Value = 7,
                                                BoolValue = false,
                                                ChildItems = null
                                            }
                                        }
                                    }
                                }
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.Dictionary,
                                Key = "CacheConfiguration",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = new[]
                                {
                                    new BinaryConfigurationFileItem
                                    {
                                        // CacheConfiguration holds two Int32 leaves.
                                        // DefaultMaxRetentionTimeInDays is 1, and its name states
                                        // the unit. DefaultExpiry is 1800, and no unit is given.
                                        // After this group, Market holds "ja-jp", matching the
                                        // class name's suffix apart from the separator. Overrides
                                        // is the one Dictionary node whose ChildItems is null
                                        // rather than an array, so it carries no entries.
                                        Type = ItemType.Int32,
                                        Key = "DefaultMaxRetentionTimeInDays",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 1,
                                        BoolValue = false,
                                        ChildItems = null
                                    },
                                    new BinaryConfigurationFileItem
                                    {
                                        Type = ItemType.Int32,
                                        Key = "DefaultExpiry",
                                        HasKey = true,
                                        StringValue = null,
                                        Int32Value = 1800,
                                        BoolValue = false,
                                        ChildItems = null
                                    }
                                }
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.String,
                                Key = "Market",
                                HasKey = true,
                                StringValue = @"ja-jp",
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            },
                            new BinaryConfigurationFileItem
                            {
                                Type = ItemType.Dictionary,
                                Key = "Overrides",
                                HasKey = true,
                                StringValue = null,
                                Int32Value = 0,
                                BoolValue = false,
                                ChildItems = null
                            }
                        }
                    }
                }
            };
            // Only the parsed result is kept; the class holds no reference to the
            // BinaryConfigurationFileItem tree built above. If ParseItem throws, the assignment
            // never happens, the field stays null, and the next GetDictionary call rebuilds from
            // scratch.
            dictionary = DictionaryConfigurationItem.ParseItem(result);
        }
    }
}
