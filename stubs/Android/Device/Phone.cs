// Stand-in for the phone itself: its screen (size and density), its main thread, the system that starts the app's
// [Application] class and its MainLauncher activity, and the user's fingers: typed commands (open a URL, tap, type,
// back, scroll, pull to refresh, choose a menu item, run the scheduled job, trim memory, crash the app as
// `adb shell am crash` does) and the screen as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Gcm;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.Tabs;

namespace Android.Device
{
    /// <summary>A screen's size in pixels and its density.</summary>
    public sealed class ScreenSize
    {
        public ScreenSize(int widthPixels, int heightPixels, int densityDpi)
        {
            WidthPixels = widthPixels;
            HeightPixels = heightPixels;
            DensityDpi = densityDpi;
        }

        /// <summary>A 1080 x 1920 px phone at 420 dpi: 411 x 731 dp.</summary>
        public static ScreenSize Phone { get; } = new ScreenSize(1080, 1920, 420);

        /// <summary>A 2560 x 1600 px tablet, landscape, at 320 dpi: 1280 x 800 dp.</summary>
        public static ScreenSize Tablet { get; } = new ScreenSize(2560, 1600, 320);

        public int WidthPixels { get; }

        public int HeightPixels { get; }

        public int DensityDpi { get; }

        public int WidthDp => WidthPixels * 160 / DensityDpi;

        public int HeightDp => HeightPixels * 160 / DensityDpi;
    }

    public sealed class Phone : IDisposable
    {
        private const string Commands = "open URL | tap ID-or-TEXT | type ID TEXT | back | scroll [ID] | refresh | menu ITEM | job | trim | crash | print | quit";

        private readonly Assembly app;
        private readonly ScreenSize screen;
        private readonly ResourceFiles resources;
        private readonly MainThread mainThread;
        private readonly Activities activities;
        private readonly ScreenText screenText;
        private readonly ConcurrentQueue<string> notes = new ConcurrentQueue<string>();
        private Application application;

        public Phone(Assembly app, ScreenSize screen, string resourceFolder = null)
        {
            this.app = app;
            this.screen = screen;
            resources = new ResourceFiles(app, resourceFolder ?? FindResources());
            mainThread = new MainThread(Frame);
            activities = new Activities(app, () => application);
            screenText = new ScreenText(resources, activities, mainThread);
        }

        /// <summary>How long all must be quiet (nothing queued, nothing downloading) before the screen is printed.</summary>
        public TimeSpan QuietTime { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>How long to wait at most for the app to go quiet.</summary>
        public TimeSpan WaitLimit { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>The screen as last printed.</summary>
        public string Screen { get; private set; } = string.Empty;

        /// <summary>Creates the app's [Application] class, calls OnCreate, launches the MainLauncher activity and
        /// returns the screen once the app is quiet.</summary>
        public string Start()
        {
            mainThread.Start();
            mainThread.Invoke(() =>
            {
                var appResources = Context.AppResources;
                var metrics = appResources.DisplayMetrics;
                (metrics.WidthPixels, metrics.HeightPixels) = (screen.WidthPixels, screen.HeightPixels);
                metrics.DensityDpi = (DisplayMetricsDensity)screen.DensityDpi;
                // ScaledDensity is set equal to Density, as Android does at the default font scale
                // of 1.0; a larger font setting chosen by the user is not modelled here.
                metrics.Density = metrics.ScaledDensity = screen.DensityDpi / 160f;
                var configuration = appResources.Configuration;
                (configuration.ScreenWidthDp, configuration.ScreenHeightDp) = (screen.WidthDp, screen.HeightDp);
                configuration.SmallestScreenWidthDp = Math.Min(screen.WidthDp, screen.HeightDp);
                resources.Load(appResources);
                LayoutInflater.LayoutReader = resources.Inflate;
                MenuInflater.MenuReader = resources.InflateMenu;

                var applicationType = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null) ?? typeof(Application);
                foreach (var metaData in app.GetCustomAttributes<MetaDataAttribute>().Concat(applicationType.GetCustomAttributes<MetaDataAttribute>()))
                {
                    PackageManager.Instance.ApplicationInfo.MetaData.PutString(metaData.Name, metaData.Value);
                }

                var withHandle = applicationType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
                application = (Application)(withHandle != null
                    ? withHandle.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                    : Activator.CreateInstance(applicationType));
                Application._context = Application.Running = application;
                application.OnCreate();

                var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
                if (launcher == null)
                {
                    notes.Enqueue("no activity has [Activity(MainLauncher = true)]");
                    return;
                }

                var intent = new Intent(application, launcher).SetAction("android.intent.action.MAIN").AddCategory("android.intent.category.LAUNCHER");
                activities.Start(intent.AddFlags(ActivityFlags.NewTask));
            });
            return Print();
        }

        /// <summary>Carries out one command line and returns the screen once the app is quiet.</summary>
        public string Execute(string command)
        {
            var words = (command ?? string.Empty).Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var verb = words.Length > 0 ? words[0].ToLowerInvariant() : string.Empty;
            var argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            if (verb != "print" && verb != string.Empty)
            {
                mainThread.Invoke(() =>
                {
                    var note = Do(verb, argument);
                    if (note != null)
                    {
                        notes.Enqueue(note);
                    }
                });
            }

            return Print();
        }

        public void Dispose()
        {
            mainThread.Stop();
        }

        private static string FindResources()
        {
            var beside = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (Directory.Exists(beside))
            {
                return beside;
            }

            for (var folder = new DirectoryInfo(AppContext.BaseDirectory); folder != null; folder = folder.Parent)
            {
                var inRepository = Path.Combine(folder.FullName, "src", "Resources");
                if (Directory.Exists(inRepository))
                {
                    return inRepository;
                }
            }

            return beside;
        }

        private string Print()
        {
            if (!mainThread.WaitIdle(QuietTime, WaitLimit))
            {
                notes.Enqueue("still busy after " + WaitLimit.TotalSeconds + " s");
            }

            var printed = new List<string>();
            while (notes.TryDequeue(out var note))
            {
                printed.Add(note);
            }

            var text = string.Empty;
            mainThread.Invoke(() => text = screenText.Print(printed));
            return Screen = text;
        }

        private bool Frame()
        {
            var worked = activities.Process();
            var top = activities.Top;
            if (top != null)
            {
                worked |= activities.Fragments.SyncPagers(top.Window.DecorView);
                worked |= activities.Fragments.ProcessTransactions();
                worked |= Layout(top.Window.DecorView, screen.WidthPixels, screen.HeightPixels);
            }

            return worked;
        }

        /// <summary>Lays out a view that asked for it or changed size, each child filling its parent unless its
        /// layout params give it a size; a RecyclerView's layout manager places its items.</summary>
        private static bool Layout(View view, int width, int height)
        {
            if (view.Visibility == ViewStates.Gone)
            {
                return false;
            }

            var worked = false;
            if (!view.IsLaidOut || view.Width != width || view.Height != height)
            {
                // Every view is measured with Exactly specs at the size it is handed, so in this
                // stub wrap_content never shrinks a view to its content, unlike Android, whose
                // parents measure such a child with AT_MOST or UNSPECIFIED specs.
                view.Measure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
                // Each view is placed at (0, 0) inside its parent, so here the children of a
                // LinearLayout overlap, whereas Android stacks them one after another along its
                // orientation.
                view.Layout(0, 0, width, height);
                worked = true;
            }

            if (view is RecyclerView list)
            {
                for (var index = 0; index < list.ChildCount; index++)
                {
                    worked |= LayoutChildren(list.GetChildAt(index));
                }
            }
            else
            {
                worked |= LayoutChildren(view);
            }

            return worked;
        }

        private static bool LayoutChildren(View parent)
        {
            var worked = false;
            if (parent is ViewGroup group)
            {
                for (var index = 0; index < group.ChildCount; index++)
                {
                    var child = group.GetChildAt(index);
                    var lp = child.LayoutParameters;
                    worked |= Layout(child, Size(lp?.Width, parent.Width), Size(lp?.Height, parent.Height));
                }
            }

            return worked;
        }

        /// <summary>A child's size: its own, else (match or wrap its content, 0dp weighted or matching constraints) its parent's.</summary>
        private static int Size(int? own, int parent)
        {
            // Any value at or below zero takes the parent's size: match_parent (-1), wrap_content
            // (-2) and a weighted 0dp (0) alike. Android would apply the margins, padding and
            // weights that this stub ignores.
            return own == null || own <= 0 ? parent : own.Value;
        }

        private string Do(string verb, string argument)
        {
            switch (verb)
            {
                case "open":
                    activities.Start(new Intent(Intent.ActionView, Net.Uri.Parse(argument)).AddFlags(ActivityFlags.NewTask));
                    return null;
                case "tap":
                    return Tap(argument);
                case "type":
                    var parts = argument.Split(' ', 2);
                    if (!(Find(parts[0]).OfType<EditText>().FirstOrDefault() is EditText field))
                    {
                        return "no field " + parts[0];
                    }

                    field.Text = parts.Length > 1 ? parts[1] : string.Empty;
                    field.OnEditorAction(Views.InputMethods.ImeAction.Done);
                    return null;
                case "back":
                    if (PopupMenu.Showing.Count > 0)
                    {
                        PopupMenu.Showing.Last().Dismiss();
                    }
                    else if (Dialog.Showing.Count > 0)
                    {
                        var dialog = Dialog.Showing.Last();
                        if (!(dialog is AlertDialog alert) || alert.Cancelable)
                        {
                            dialog.Dismiss();
                        }
                    }
                    else
                    {
                        activities.Back();
                    }

                    return null;
                case "scroll":
                    return Scroll(argument);
                case "refresh":
                    var swipe = Shown().OfType<SwipeRefreshLayout>().FirstOrDefault();
                    if (swipe == null)
                    {
                        return "nothing to pull to refresh";
                    }

                    swipe.OnRefresh();
                    return null;
                case "menu":
                    return ChooseMenuItem(argument);
                case "job":
                    return RunJobs();
                case "trim":
                    foreach (var activity in activities.Stack.ToList())
                    {
                        // Only activities get OnTrimMemory here; Android also delivers the trim
                        // callback to the Application object.
                        activity.OnTrimMemory(TrimMemory.RunningCritical);
                    }

                    return null;
                case "crash":
                    // Unlike "adb shell am crash", which kills the app's process, this throws on
                    // the main thread. MainThread's loop catches whatever reaches it, records it
                    // in Crashes and keeps running.
                    throw new InvalidOperationException("crash asked for by the device");
                default:
                    return "unknown command \"" + verb + "\"; commands: " + Commands;
            }
        }

        /// <summary>The shown views of the current activity, in tree order.</summary>
        private IEnumerable<View> Shown()
        {
            var views = new List<View>();
            void Walk(View view)
            {
                if (view.Visibility != ViewStates.Visible)
                {
                    return;
                }

                views.Add(view);
                if (view is ViewGroup group)
                {
                    for (var index = 0; index < group.ChildCount; index++)
                    {
                        Walk(group.GetChildAt(index));
                    }
                }
            }

            if (activities.Top != null)
            {
                Walk(activities.Top.Window.DecorView);
            }

            return views;
        }

        /// <summary>The shown views with that id name, else with that text (exactly, then ignoring case, then containing it).</summary>
        private IList<View> Find(string idOrText)
        {
            var shown = Shown().ToList();
            string Text(View view) => (view as TextView)?.Text ?? string.Empty;
            var found = shown.Where(v => resources.NameOf(v.Id) == idOrText).ToList();
            foreach (var match in new Func<View, bool>[]
            {
                v => Text(v) == idOrText,
                v => string.Equals(Text(v), idOrText, StringComparison.OrdinalIgnoreCase),
                v => idOrText.Length > 0 && Text(v).Contains(idOrText, StringComparison.OrdinalIgnoreCase)
            })
            {
                if (found.Count == 0)
                {
                    found = shown.Where(match).ToList();
                }
            }

            return found;
        }

        private string Tap(string target)
        {
            if (PopupMenu.Showing.Count > 0)
            {
                return ChooseMenuItem(target);
            }

            if (Dialog.Showing.LastOrDefault() is AlertDialog dialog)
            {
                var button = dialog.Buttons.FirstOrDefault(b => string.Equals(b.Value.Text, target, StringComparison.OrdinalIgnoreCase));
                if (button.Value.Text == null)
                {
                    return "the dialog has no button " + target;
                }

                dialog.Click(button.Key);
                return null;
            }

            var tab = Shown().OfType<TabLayout>().SelectMany(tabs => Enumerable.Range(0, tabs.TabCount).Select(tabs.GetTabAt))
                .FirstOrDefault(t => string.Equals(ScreenText.TabLabel(t), target, StringComparison.OrdinalIgnoreCase));
            var view = Find(target).FirstOrDefault();
            if (tab != null && (view == null || (view as TextView)?.Text != target))
            {
                tab.Select();
                return null;
            }

            if (view == null)
            {
                return "nothing to tap: " + target;
            }

            for (var tapped = view; tapped != null; tapped = tapped.Parent as View)
            {
                if (tapped.PerformClick())
                {
                    return null;
                }
            }

            return target + " does not respond to a tap";
        }

        private string ChooseMenuItem(string item)
        {
            var popup = PopupMenu.Showing.LastOrDefault();
            if (popup == null)
            {
                return "no menu is open";
            }

            var chosen = Enumerable.Range(0, popup.Menu.Size()).Select(popup.Menu.GetItem).Where(i => i.IsVisible)
                .FirstOrDefault(i => resources.NameOf(i.ItemId) == item || string.Equals(i.TitleFormatted, item, StringComparison.OrdinalIgnoreCase));
            if (chosen == null)
            {
                return "the menu has no item " + item;
            }

            popup.PerformItemClick(chosen);
            return null;
        }

        /// <summary>Scrolls a list (the one named, else the first shown) to its end, telling its scroll listeners.</summary>
        private string Scroll(string id)
        {
            var list = (id.Length > 0 ? Find(id) : Shown()).OfType<RecyclerView>().FirstOrDefault();
            var manager = list?.GetLayoutManager();
            if (manager == null || list.GetAdapter() == null)
            {
                return "no list to scroll" + (id.Length > 0 ? ": " + id : string.Empty);
            }

            list.ScrollListeners.ToList().ForEach(l => l.OnScrollStateChanged(list, 1));
            var scrolled = 0;
            for (var step = 0; step < 1000 && manager.CanScrollVertically(); step++)
            {
                var dy = manager.ScrollVerticallyBy(list.Height, list.RecyclerValue, new RecyclerView.State(list.GetAdapter().ItemCount));
                if (dy == 0)
                {
                    break;
                }

                scrolled += dy;
                list.ScrollListeners.ToList().ForEach(l => l.OnScrolled(list, 0, dy));
            }

            if (scrolled == 0 && list.GetAdapter().ItemCount > 0)
            {
                manager.ScrollToPosition(list.GetAdapter().ItemCount - 1);
                Layout(list, list.Width, list.Height);
                list.ScrollListeners.ToList().ForEach(l => l.OnScrolled(list, 0, list.Height));
            }

            list.ScrollListeners.ToList().ForEach(l => l.OnScrollStateChanged(list, 0));
            return null;
        }

        private string RunJobs()
        {
            var tasks = GcmNetworkManager.GetInstance(application).ScheduledTasks;
            var jobs = ((JobScheduler)application.GetSystemService(Context.JobSchedulerService)).AllPendingJobs;
            if (tasks.Count == 0 && jobs.Count == 0)
            {
                return "no job is scheduled";
            }

            // Every scheduled GCM task and pending job starts at once, whatever its constraints,
            // period or delay. Android's schedulers wait until those are met.
            foreach (var task in tasks)
            {
                var service = (GcmTaskService)Activator.CreateInstance(task.Service.Type);
                service.AttachBaseContext(application);
                Task.Run(() => service.OnRunTask(new TaskParams(task.Tag)))
                    .ContinueWith(run => notes.Enqueue("task " + task.Tag + " ran: " + (run.IsFaulted ? run.Exception.InnerException.Message : "result " + run.Result)));
            }

            foreach (var job in jobs)
            {
                var service = (JobService)Activator.CreateInstance(job.Service.Type);
                service.AttachBaseContext(application);
                notes.Enqueue("job " + job.Id + " started: " + service.OnStartJob(new JobParameters(job.Id)));
            }

            return null;
        }
    }
}
