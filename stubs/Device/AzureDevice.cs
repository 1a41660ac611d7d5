// Stand-in for the phone the app runs on: gives the app a data folder (its home, where settings and caches live),
// points its configuration at a ContentApi address, and runs it on the device of the Android stand-in. Each device
// loads the app and the stand-in afresh, as a phone starts an app in a new process: devices share no static state.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Shared.Core.Infrastructure.Configuration;

namespace Device
{
    /// <summary>The app on a phone or tablet: Start, then Execute one command at a time; each returns the screen.</summary>
    public sealed class AzureDevice : IDisposable
    {
        private readonly AppProcess process = new AppProcess();
        private readonly dynamic phone;
        private readonly string locale;

        public AzureDevice(string apiAddress, string dataFolder, string screen = "phone", string locale = null)
        {
            this.locale = locale;
            ApiAddress = apiAddress.EndsWith("/", StringComparison.Ordinal) ? apiAddress : apiAddress + "/";
            DataFolder = Path.GetFullPath(dataFolder);
            var size = process.Stub("Android.Device.ScreenSize").GetProperty(screen == "tablet" ? "Tablet" : screen == "phone" ? "Phone"
                : throw new ArgumentException("screen is phone or tablet, not " + screen, nameof(screen))).GetValue(null);
            phone = Activator.CreateInstance(process.Stub("Android.Device.Phone"), process.App, size, null);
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
            process.Stub("Xamarin.Essentials.Preferences").GetMethod("Set", new[] { typeof(string), typeof(string), typeof(string) })
                .Invoke(null, new object[] { PrebuiltDictionaryConfigurationManager.ConfigurationOverridesKey, ConfigurationOverrides(ApiAddress), null });
            if (locale != null)
            {
                // The phone's language and region (e.g. ja-JP); without it, the machine's culture
                var parts = locale.Split('-');
                var javaLocale = process.Stub("Java.Util.Locale");
                javaLocale.GetProperty("Default").SetValue(null, Activator.CreateInstance(javaLocale, parts[0], parts.Length > 1 ? parts[^1] : string.Empty));
            }

            return phone.Start();
        }

        public string Execute(string command) => phone.Execute(command);

        public void Dispose() => phone.Dispose();

        /// <summary>The app's process: its own copies of the app, of the Android stand-in and of sqlite-net (whose table
        /// mappings are kept by type name); other assemblies are shared.</summary>
        private sealed class AppProcess : AssemblyLoadContext
        {
            private static readonly Assembly[] Own = { typeof(global::Resource).Assembly, typeof(Android.App.Activity).Assembly, typeof(SQLite.SQLiteConnection).Assembly };

            public Assembly App => LoadFromAssemblyName(Own[0].GetName());

            public Type Stub(string name) => LoadFromAssemblyName(Own[1].GetName()).GetType(name, true);

            protected override Assembly Load(AssemblyName name)
            {
                var own = Array.Find(Own, assembly => assembly.GetName().Name == name.Name);
                return own == null ? null : LoadFromAssemblyPath(own.Location);
            }
        }
    }
}
