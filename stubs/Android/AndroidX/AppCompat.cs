// Stand-in for the AndroidX AppCompat binding (AndroidX.AppCompat.App, .Widget): AppCompatActivity with its
// support action bar, the night-mode settings, the AppCompat AlertDialog, Toolbar and AppCompatImageView.
using System;
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public static class AppCompatDelegate
    {
        public const int ModeNightNo = 1;
        public const int ModeNightYes = 2;

        public static bool CompatVectorFromResourcesEnabled { get; set; }

        /// <summary>
        /// Setting the mode only stores it in this stub, whereas AppCompat also applies it to
        /// running activities, which can recreate them.
        /// </summary>
        public static int DefaultNightMode { get; set; } = -1;
    }

    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Widget.Toolbar toolbar)
        {
            Toolbar = toolbar;
        }

        public Widget.Toolbar Toolbar { get; }

        public bool IsHomeAsUpShown { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => IsHomeAsUpShown = showHomeAsUp;
    }

    public class AppCompatActivity : FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Widget.Toolbar toolbar)
        {
            SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
        }

        /// <summary>The Up button: goes to the [Activity(ParentActivity)] activity; false if it has none.</summary>
        public virtual bool OnSupportNavigateUp()
        {
            // Unlike AppCompat, this never checks whether the parent must be rebuilt in a new task
            // with a TaskStackBuilder; a parent intent always goes straight to NavigateUpTo.
            var upIntent = Core.App.NavUtils.GetParentActivityIntent(this);
            if (upIntent == null)
            {
                return false;
            }

            Core.App.NavUtils.NavigateUpTo(this, upIntent);
            return true;
        }
    }

    public class AlertDialog : Android.App.AlertDialog
    {
        public new class Builder : Android.App.AlertDialog.Builder
        {
            public Builder(Context context) : base(new AlertDialog())
            {
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    [Android.Runtime.Register("androidx/appcompat/widget/Toolbar")]
    public class Toolbar : Android.Views.ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context)
        {
        }

        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected AppCompatImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
