// Stand-in for the AndroidX Core binding (AndroidX.Core.*): the compat helpers the app calls, over the
// Mono.Android stand-in (permissions are the PackageManager's granted set; NavUtils reads [Activity(ParentActivity)]).
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidX.Core.App
{
    public static class NavUtils
    {
        /// <summary>An intent for the activity's [Activity(ParentActivity)] activity, or null.</summary>
        public static Intent GetParentActivityIntent(Activity sourceActivity)
        {
            var parent = sourceActivity.GetType().GetCustomAttribute<ActivityAttribute>()?.ParentActivity;
            return parent == null ? null : new Intent(sourceActivity, parent);
        }

        /// <summary>False: the parent is always in the app's own task here.</summary>
        public static bool ShouldUpRecreateTask(Activity sourceActivity, Intent targetIntent) => false;

        public static void NavigateUpTo(Activity sourceActivity, Intent upIntent)
        {
            upIntent.AddFlags(ActivityFlags.ClearTop);
            sourceActivity.StartActivity(upIntent);
            sourceActivity.Finish();
        }
    }

    public class TaskStackBuilder : Java.Lang.Object
    {
        private readonly Context context;
        private readonly System.Collections.Generic.List<Intent> intents = new System.Collections.Generic.List<Intent>();

        private TaskStackBuilder(Context context)
        {
            this.context = context;
        }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);

        /// <summary>Adds the intent after its activity's parents (from [Activity(ParentActivity)]), outermost first.</summary>
        public TaskStackBuilder AddNextIntentWithParentStack(Intent nextIntent)
        {
            var index = intents.Count;
            intents.Add(nextIntent);
            for (var type = nextIntent.Component?.Type?.GetCustomAttribute<ActivityAttribute>()?.ParentActivity; type != null;
                type = type.GetCustomAttribute<ActivityAttribute>()?.ParentActivity)
            {
                intents.Insert(index, new Intent(context, type));
            }

            return this;
        }

        public void StartActivities()
        {
            foreach (var intent in intents)
            {
                // Each intent is started on its own with no added flags, whereas TaskStackBuilder
                // starts the whole stack at once and marks the first intent as a new, cleared
                // task.
                context.StartActivity(intent);
            }
        }
    }

    public static class ActivityCompat
    {
        /// <summary>Records the request: the permissions asked for, in PermissionRequests (nobody answers it).</summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            PackageManager.Instance.PermissionRequests.Add((permissions, requestCode));
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return context.PackageManager.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.Content.Resources
{
    public static class ResourcesCompat
    {
        /// <summary>
        /// The theme is ignored here, whereas ResourcesCompat uses it to resolve theme-dependent
        /// colors on newer Android versions.
        /// </summary>
        public static int GetColor(Android.Content.Res.Resources res, int id, Android.Content.Res.Resources.Theme theme) => res.GetColor(id);
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tintColor) => drawable.Tint = new Android.Graphics.Color(tintColor);
    }
}

namespace AndroidX.Core.View
{
    public interface IScrollingView : IJavaObject
    {
    }

    public static class ViewCompat
    {
        public static bool IsLaidOut(Android.Views.View view) => view.IsLaidOut;
    }
}

namespace AndroidX.Core.Widget
{
    public static class TextViewCompat
    {
        public const int AutoSizeTextTypeNone = 0;
        public const int AutoSizeTextTypeUniform = 1;

        public static void SetAutoSizeTextTypeWithDefaults(TextView textView, int autoSizeTextType)
        {
            textView.AutoSizeConfiguration = (autoSizeTextType, 0, 0, 0);
        }

        public static void SetAutoSizeTextTypeUniformWithConfiguration(TextView textView, int autoSizeMinTextSize, int autoSizeMaxTextSize, int autoSizeStepGranularity, int unit)
        {
            // The unit is ignored and the sizes are stored as given, whereas TextViewCompat
            // converts them from that unit to pixels.
            textView.AutoSizeConfiguration = (AutoSizeTextTypeUniform, autoSizeMinTextSize, autoSizeMaxTextSize, autoSizeStepGranularity);
        }
    }
}

namespace AndroidX.VectorDrawable.Graphics.Drawable
{
    /// <summary>A vector drawable resource, known by its id (nothing is rendered).</summary>
    public class VectorDrawableCompat : Android.Graphics.Drawables.Drawable
    {
        private VectorDrawableCompat(int resId)
        {
            ResourceId = resId;
        }

        public int ResourceId { get; }

        public static VectorDrawableCompat Create(Android.Content.Res.Resources res, int resId, Android.Content.Res.Resources.Theme theme)
        {
            return new VectorDrawableCompat(resId);
        }

        public override void Draw(Android.Graphics.Canvas canvas)
        {
        }
    }
}
