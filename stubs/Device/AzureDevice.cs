// Stand-in for the phone the app runs on: gives the app a data folder (its home, where settings and caches live),
// points its configuration at a ContentApi address, and runs it on the device of the Android stand-in.
using System;
using System.IO;
using Android.Device;
using Shared.Core.Infrastructure.Configuration;

namespace Device
{
    /// <summary>The app on a phone or tablet: Start, then Execute one command at a time; each returns the screen.</summary>
    public sealed class AzureDevice : IDisposable
    {
        private readonly Phone phone;

        public AzureDevice(string apiAddress, string dataFolder, string screen = "phone")
        {
            ApiAddress = apiAddress.EndsWith("/", StringComparison.Ordinal) ? apiAddress : apiAddress + "/";
            DataFolder = Path.GetFullPath(dataFolder);
            var size = screen == "tablet" ? ScreenSize.Tablet : screen == "phone" ? ScreenSize.Phone
                : throw new ArgumentException("screen is phone or tablet, not " + screen, nameof(screen));
            phone = new Phone(typeof(global::Resource).Assembly, size);
        }

        public string ApiAddress { get; }

        public string DataFolder { get; }

        /// <summary>The screen as last printed.</summary>
        public string Screen => phone.Screen;

        /// <summary>How long a command may keep the app busy before its screen is printed anyway.</summary>
        public TimeSpan WaitLimit
        {
            get => phone.WaitLimit;
            set => phone.WaitLimit = value;
        }

        /// <summary>The configuration overrides that point every data source at the ContentApi.</summary>
        public static string ConfigurationOverrides(string api)
        {
            return string.Join("\n",
                "Manifest.DataSources.TopicsEndpoint.URLTemplate=" + api + "topics/",
                "Manifest.DataSources.SponsorshipsEndpoint.URLTemplate=" + api + "sponsorships/today/",
                "Manifest.DataSources.NewslettersEndpoint.URLTemplate=" + api + "newsletters/",
                "Manifest.DataSources.NewsEndpoint.URLTemplate=" + api + "news/{Path}/page/{Page}/",
                "Manifest.DataSources.PeopleEndpoint.URLTemplate=" + api + "people/{Path}/page/{Page}/",
                "Manifest.DataSources.LearningEndpoint.URLTemplate=" + api + "learning/{Path}/page/{Page}/",
                "Manifest.DataSources.UrlEndpoint.URLTemplate=" + api + "url/{Url}",
                "Custom.NewsletterConfiguration.CreateSubscriberEndpoint=" + api + "subscribers/");
        }

        /// <summary>Makes the data folder the app's home (and its Personal folder), sets the overrides and starts the app;
        /// returns the screen.</summary>
        public string Start()
        {
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("HOME", DataFolder);

            // .NET on Linux answers SpecialFolder.Personal with the XDG documents folder ("" when it does not exist);
            // the app and the stand-ins keep their files there, so it is the data folder too.
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", DataFolder);
            Xamarin.Essentials.Preferences.Set(PrebuiltDictionaryConfigurationManager.ConfigurationOverridesKey, ConfigurationOverrides(ApiAddress));
            return phone.Start();
        }

        public string Execute(string command) => phone.Execute(command);

        public void Dispose() => phone.Dispose();
    }
}
