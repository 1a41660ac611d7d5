// Stand-in for the phone's display: the screen as plain text. The current activity, its visible fragments (nested),
// its visible views with ids and texts (lists item by item, tabs, web pages, dialogs, popup menus), and what the
// recording stand-ins were asked since the last print (web pages, intents sent outside the app, activities recreated,
// analytics events, images and Glide's memory clears, notification channels and topics, jobs, toasts, crashes,
// crash reports sent).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.Gms.Gcm;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Google.Android.Material.Tabs;

namespace Android.Device
{
    internal sealed class ScreenText
    {
        private const int ShownImages = 3;
        private const int ShownLogErrors = 3;

        private readonly ResourceFiles resources;
        private readonly Activities activities;
        private readonly MainThread mainThread;
        private readonly ConditionalWeakTable<WebView, object> webViewsSeen = new ConditionalWeakTable<WebView, object>();
        private readonly HashSet<string> seen = new HashSet<string>();
        private int outsideSeen;
        private int recreatedSeen;
        private int firebaseSeen;
        private int appCenterSeen;
        private int imagesSeen;
        private int toastsSeen;
        private int attachmentsSeen;
        private int crashesSeen;
        private int imageMemoryClearedSeen;
        private int errorsSeen;
        private long logCountSeen;

        public ScreenText(ResourceFiles resources, Activities activities, MainThread mainThread)
        {
            this.resources = resources;
            this.activities = activities;
            this.mainThread = mainThread;
        }

        /// <summary>Whether the view and all its parents are visible.</summary>
        public static bool IsShown(View view)
        {
            // Only each view's own Visibility is checked up the parent chain, so a detached view
            // with visible parents counts as shown, unlike Android's View.isShown, which returns
            // false for a view not attached to a window.
            for (; view != null; view = view.Parent as View)
            {
                if (view.Visibility != ViewStates.Visible)
                {
                    return false;
                }
            }

            return true;
        }

        public string Print(IEnumerable<string> notes)
        {
            var text = new StringBuilder();
            foreach (var note in notes)
            {
                text.Append("! ").AppendLine(note);
            }

            var activity = activities.Top;
            if (activity == null)
            {
                text.AppendLine("(no activity: the app is closed)");
            }
            else
            {
                text.AppendLine(activity.GetType().Name + (activity.Title is string title && title.Length > 0 ? " \"" + title + "\"" : string.Empty));
                if (activity is FragmentActivity host)
                {
                    var fragments = Fragments(host.SupportFragmentManager);
                    if (fragments.Length > 0)
                    {
                        text.AppendLine("  fragments: " + fragments);
                    }
                }

                Views(activity.Window.DecorView, text);
            }

            Overlays(text);
            Records(text);
            return text.ToString();
        }

        private string Fragments(FragmentManager manager)
        {
            var shown = manager.Fragments.Where(f => f.View != null && f.View.IsAttachedToWindow && IsShown(f.View)).Select(f =>
            {
                var children = Fragments(f.ChildFragmentManager);
                return f.GetType().Name + (children.Length == 0 ? string.Empty : children.Contains(", ") ? " > (" + children + ")" : " > " + children);
            });
            return string.Join(", ", shown);
        }

        /// <summary>Prints the shown views; a text inside a view that takes taps is marked (tap).</summary>
        private void Views(View view, StringBuilder text, bool inTappable = false)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }

            var tappable = inTappable || view.HasClickHandler;

            var name = resources.NameOf(view.Id);
            var label = name != null ? "#" + name : view.GetType().Name;
            switch (view)
            {
                case RecyclerView list:
                    var items = Enumerable.Range(0, list.ChildCount).Select(list.GetChildAt)
                        .Select(child => (Position: list.GetChildAdapterPosition(child), Item: child))
                        .Where(item => item.Position >= 0).OrderBy(item => item.Position).ToList();
                    var count = list.GetAdapter()?.ItemCount ?? 0;
                    text.AppendLine("  " + label + " list: " + count + " items" + (items.Count == 0 ? string.Empty
                        : ", " + items.First().Position + "-" + items.Last().Position + " shown"));
                    foreach (var (position, item) in items)
                    {
                        var texts = new List<string>();
                        Texts(item, texts);
                        var dp = item.Context.Resources.DisplayMetrics.Density;
                        text.AppendLine("    [" + position + "] " + string.Join(" | ", texts)
                            + " @" + (int)(item.Left / dp) + "," + (int)(item.Top / dp) + " w" + (int)(item.Width / dp));
                    }

                    return;
                case TabLayout tabs:
                    text.AppendLine("  " + label + " tabs: " + string.Join(" | ", Enumerable.Range(0, tabs.TabCount)
                        .Select(tabs.GetTabAt).Select(tab => (tab.IsSelected ? "*" : string.Empty) + TabLabel(tab))));
                    break;
                case WebView web:
                    text.AppendLine("  " + label + " web page: " + (web.Url ?? "(none)"));
                    return;
                case Switch toggle:
                    text.AppendLine("  " + label + (toggle.Checked ? " [on]" : " [off]"));
                    break;
                case EditText field:
                    text.AppendLine("  " + label + " field: \"" + field.Text + "\"");
                    break;
                case TextView textView when textView.Text.Length > 0:
                    text.AppendLine("  " + label + " \"" + textView.Text.Replace("\n", " ") + "\"" + (tappable ? " (tap)" : string.Empty));
                    break;
                case ProgressBar progress:
                    text.AppendLine("  " + label + (progress.Indeterminate ? " (busy)" : " (progress " + progress.Progress + " of " + progress.Max + ")"));
                    break;
                case SwipeRefreshLayout swipe when swipe.Refreshing:
                    text.AppendLine("  " + label + " (refreshing)");
                    break;
                default:
                    var inside = new List<string>();
                    Texts(view, inside);
                    if (view.HasClickHandler && !inTappable && inside.Count == 0)
                    {
                        text.AppendLine("  " + label + " (tap)");
                    }

                    break;
            }

            if (view is ViewGroup group)
            {
                for (var index = 0; index < group.ChildCount; index++)
                {
                    Views(group.GetChildAt(index), text, tappable);
                }
            }
        }

        /// <summary>A tab's title, or "tab N" for an untitled one.</summary>
        public static string TabLabel(TabLayout.Tab tab) => string.IsNullOrEmpty(tab.Text) ? "tab " + (tab.Position + 1) : tab.Text;

        private static void Texts(View view, List<string> texts)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }

            if (view is Switch toggle)
            {
                texts.Add(toggle.Checked ? "[on]" : "[off]");
            }
            else if (view is TextView textView && textView.Text.Length > 0)
            {
                texts.Add(textView.Text.Replace("\n", " "));
            }

            if (view is ViewGroup group)
            {
                for (var index = 0; index < group.ChildCount; index++)
                {
                    Texts(group.GetChildAt(index), texts);
                }
            }
        }

        private void Overlays(StringBuilder text)
        {
            foreach (var dialog in Dialog.Showing.OfType<AlertDialog>())
            {
                text.AppendLine("  dialog \"" + dialog.Title + "\": " + dialog.Message + " "
                    + string.Join(" ", dialog.Buttons.Values.Select(button => "[" + button.Text + "]")));
            }

            foreach (var popup in PopupMenu.Showing)
            {
                var items = Enumerable.Range(0, popup.Menu.Size()).Select(popup.Menu.GetItem).Where(item => item.IsVisible);
                text.AppendLine("  popup menu: " + string.Join(" | ", items.Select(item => item.TitleFormatted ?? resources.NameOf(item.ItemId))));
            }
        }

        private void Records(StringBuilder text)
        {
            var lines = new List<string>();
            var web = Windows().SelectMany(Descendants).OfType<WebView>().SelectMany(view =>
            {
                var seenCount = webViewsSeen.TryGetValue(view, out var count) ? (int)count : 0;
                webViewsSeen.AddOrUpdate(view, view.LoadedUrls.Count);
                return view.LoadedUrls.Skip(seenCount);
            }).ToList();
            Add(lines, "web page loaded", web);
            Add(lines, "sent outside the app", activities.SentOutside.Skip(outsideSeen).Select(Describe));
            outsideSeen = activities.SentOutside.Count;
            Add(lines, "recreated", activities.Recreated.Skip(recreatedSeen).Select(a => a.GetType().Name + " (theme " + resources.NameOf(a.Theme.StyleResourceId) + ")"));
            recreatedSeen = activities.Recreated.Count;

            var firebase = Firebase.Analytics.FirebaseAnalytics.Events.ToList();
            var appCenter = Microsoft.AppCenter.Analytics.Analytics.Events.ToList();
            Add(lines, "analytics", Counted(firebase.Skip(firebaseSeen).Select(e => e.Name).Concat(appCenter.Skip(appCenterSeen).Select(e => e.Name))));
            (firebaseSeen, appCenterSeen) = (firebase.Count, appCenter.Count);

            var images = Bumptech.Glide.Glide.Requests.ToList().Skip(imagesSeen).Select(request => request.Model?.ToString()).ToList();
            imagesSeen += images.Count;
            if (images.Count > 0)
            {
                lines.Add("images requested: " + images.Count + " (" + string.Join(", ", images.Take(ShownImages)) + (images.Count > ShownImages ? ", ..." : string.Empty) + ")");
            }

            var context = Application.Context;
            if (context != null)
            {
                var channels = ((NotificationManager)context.GetSystemService(Context.NotificationService)).Channels;
                Add(lines, "notification channels", New("channel", channels.Select(c => c.Id + " \"" + c.Name + "\"")));
                Add(lines, "topics subscribed", New("topic", Firebase.Messaging.FirebaseMessaging.Instance.Topics.Keys));
                var jobs = ((JobScheduler)context.GetSystemService(Context.JobSchedulerService)).AllPendingJobs
                    .Select(job => "job " + job.Id + " " + job.Service?.Type?.Name + " every " + job.IntervalMillis / 1000 + " s")
                    .Concat(GcmNetworkManager.GetInstance(context).ScheduledTasks.Select(task => "task " + task.Tag + " " + task.Service?.Type?.Name + " every " + task.PeriodSeconds + " s"));
                Add(lines, "jobs scheduled", New("job", jobs));
                var imageMemoryCleared = Bumptech.Glide.Glide.Get(context).MemoryClearedCount;
                Add(lines, "image memory cleared", Enumerable.Repeat("Glide", imageMemoryCleared - imageMemoryClearedSeen));
                imageMemoryClearedSeen = imageMemoryCleared;
            }

            Add(lines, "toast", Toast.Shown.Skip(toastsSeen).Select(toast => "\"" + toast.Text + "\""));
            toastsSeen = Toast.Shown.Count;
            var crashes = mainThread.Crashes.ToList();
            Add(lines, "crash", crashes.Skip(crashesSeen).Select(Describe));
            crashesSeen = crashes.Count;
            var logged = Log.Lines.ToList();
            var logErrors = logged.Skip(Math.Max(0, logged.Count - (int)(Log.Count - logCountSeen))).Where(line => line.StartsWith("E/") || line.StartsWith("A/")).ToList();
            logCountSeen = Log.Count;
            lines.AddRange(logErrors.Take(ShownLogErrors).Select(line => "error logged: " + line.Split('\n')[0].Trim()));
            if (logErrors.Count > ShownLogErrors)
            {
                lines.Add("errors logged: " + (logErrors.Count - ShownLogErrors) + " more");
            }

            var errors = Microsoft.AppCenter.Crashes.Crashes.Errors.ToList();
            Add(lines, "error reported", errors.Skip(errorsSeen).Select(Describe));
            errorsSeen = errors.Count;
            var attachments = Microsoft.AppCenter.Crashes.Crashes.SentAttachments.ToList();
            Add(lines, "crash report sent", attachments.Skip(attachmentsSeen).Select(a => a.FileName + " (" + a.Text.Length + " chars)"));
            attachmentsSeen = attachments.Count;

            if (lines.Count > 0)
            {
                text.AppendLine("since the last print:");
                lines.ForEach(line => text.AppendLine("  " + line));
            }
        }

        private IEnumerable<View> Windows() => activities.Stack.Select(activity => (View)activity.Window.DecorView);

        private static IEnumerable<View> Descendants(View view)
        {
            yield return view;
            if (view is ViewGroup group)
            {
                for (var index = 0; index < group.ChildCount; index++)
                {
                    foreach (var descendant in Descendants(group.GetChildAt(index)))
                    {
                        yield return descendant;
                    }
                }
            }
        }

        private IEnumerable<string> New(string kind, IEnumerable<string> items)
        {
            return items.OrderBy(item => item, StringComparer.Ordinal).Where(item => seen.Add(kind + ":" + item)).ToList();
        }

        private static IEnumerable<string> Counted(IEnumerable<string> names)
        {
            return names.GroupBy(name => name).Select(group => group.Key + (group.Count() > 1 ? " x" + group.Count() : string.Empty));
        }

        private static void Add(List<string> lines, string label, IEnumerable<string> items)
        {
            var list = items.ToList();
            if (list.Count > 0)
            {
                lines.Add(label + ": " + string.Join(", ", list));
            }
        }

        private static string Describe(Intent intent)
        {
            if (intent.Extras.Get("android.intent.extra.INTENT") is Intent target)
            {
                return "chooser \"" + intent.GetStringExtra("android.intent.extra.TITLE") + "\" for " + Describe(target);
            }

            var text = intent.GetStringExtra(Intent.ExtraText)?.Trim().Replace("\n", " ");
            return intent.Action + (intent.Data != null ? " " + intent.Data : string.Empty) + (text != null ? " text \"" + text + "\"" : string.Empty);
        }

        private static string Describe(Exception exception)
        {
            var frame = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            return exception.GetType().Name + ": " + exception.Message + (frame != null ? " (" + frame + ")" : string.Empty);
        }
    }
}
