// Stand-in for the phone the app runs on: gives the app a data folder (its home, where settings and caches live),
// points its configuration at a ContentApi address, and runs it on the device of the Android stand-in. Each device is
// a process of its own: the app and the stand-in are loaded afresh, so a second device in one process starts the app
// anew (as a phone starts a new process), with none of the first one's static state.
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
        private readonly AssemblyLoadContext process = new Process();
        private readonly object phone;

        public AzureDevice(string apiAddress, string dataFolder, string screen = "phone")
        {
            ApiAddress = apiAddress.EndsWith("/", StringComparison.Ordinal) ? apiAddress : apiAddress + "/";
            DataFolder = Path.GetFullPath(dataFolder);
            var size = screen == "tablet" || screen == "phone" ? Stand("Android.Device.ScreenSize").GetProperty(screen == "tablet" ? "Tablet" : "Phone").GetValue(null)
                : throw new ArgumentException("screen is phone or tablet, not " + screen, nameof(screen));
            phone = Activator.CreateInstance(Stand("Android.Device.Phone"), process.LoadFromAssemblyName(typeof(global::Resource).Assembly.GetName()), size, null);
        }

        public string ApiAddress { get; }

        public string DataFolder { get; }

        /// <summary>The screen as last printed.</summary>
        public string Screen => (string)Call("get_Screen");

        /// <summary>How long a command may keep the app busy before its screen is printed anyway.</summary>
        public TimeSpan WaitLimit
        {
            get => (TimeSpan)Call("get_WaitLimit");
            set => Call("set_WaitLimit", value);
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
            Stand("Xamarin.Essentials.Preferences").GetMethod("Set", new[] { typeof(string), typeof(string), typeof(string) })
                .Invoke(null, new object[] { PrebuiltDictionaryConfigurationManager.ConfigurationOverridesKey, ConfigurationOverrides(ApiAddress), null });
            return (string)Call("Start");
        }

        public string Execute(string command) => (string)Call("Execute", command);

        public void Dispose() => ((IDisposable)phone).Dispose();

        private Type Stand(string name) => process.LoadFromAssemblyName(typeof(Android.Device.Phone).Assembly.GetName()).GetType(name, true);

        private object Call(string method, params object[] arguments)
        {
            try
            {
                return phone.GetType().GetMethod(method).Invoke(phone, arguments);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>The device's own copies of the app and its libraries (the framework is shared).</summary>
        private sealed class Process : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
