// Stand-in for the Android.Widget namespace of Mono.Android: widgets keep their state (text, text size and color,
// image drawable, progress, orientation, ...); popup menus and toasts record what they show.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        private Java.Lang.ICharSequence text = new Java.Lang.String(string.Empty);

        public TextView(Context context) : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get => text.ToString();
            set => TextFormatted = new Java.Lang.String(value);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => text;
            set
            {
                var before = text.Length();
                text = value ?? new Java.Lang.String(string.Empty);
                OnTextChanged(text, 0, before, text.Length());
            }
        }

        /// <summary>The text size in pixels.</summary>
        public float TextSize { get; private set; } = 14f * 3f;

        public Color TextColor { get; private set; } = Color.Black;

        public int MaxLines { get; private set; } = int.MaxValue;

        public GravityFlags Gravity { get; set; }

        public int TotalPaddingLeft => PaddingLeft;

        public int TotalPaddingTop => PaddingTop;

        /// <summary>The text laid out in lines, with every character TextSize / 2 wide and every line TextSize * 1.2 high.</summary>
        public new Text.Layout Layout => new Text.Layout(Text, TextSize / 2f, TextSize * 1.2f);

        /// <summary>The auto-size settings set through TextViewCompat (the size itself stays TextSize: nothing measures text).</summary>
        public (int Type, int Min, int Max, int Step) AutoSizeConfiguration { get; set; }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Context?.Resources.DisplayMetrics ?? new DisplayMetrics();
            // Units other than Px and Sp, Pt, In and Mm among them, are all scaled by Density as
            // Dip is, while Android converts those three from the screen's xdpi; for example Sp 16
            // at a ScaledDensity of 2 gives a TextSize of 32.
            TextSize = unit == ComplexUnitType.Px ? size : size * (unit == ComplexUnitType.Sp ? metrics.ScaledDensity : metrics.Density);
        }

        public void SetTextColor(Color color) => TextColor = color;

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        /// <summary>The keyboard's action key pressed in this field (Done, Search, ...).</summary>
        public bool OnEditorAction(ImeAction actionCode)
        {
            // Android's onEditorAction returns nothing, but this stub fires EditorAction and
            // returns true only when a handler is attached and leaves Handled set.
            var args = new EditorActionEventArgs(true, actionCode);
            EditorAction?.Invoke(this, args);
            return EditorAction != null && args.Handled;
        }

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class Switch : Button
    {
        public Switch(Context context) : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Checked { get; set; }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected ImageView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Drawable Drawable { get; private set; }

        private ScaleType scaleType = ScaleType.FitCenter;

        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;

        public void SetImageBitmap(Bitmap bm) => Drawable = bm == null ? null : new BitmapDrawable(Context?.Resources, bm);

        public ScaleType GetScaleType() => scaleType;

        public void SetScaleType(ScaleType scaleType) => this.scaleType = scaleType;

        /// <summary>
        /// Only three of Android's scale types are declared here; Android also has Center, FitXy,
        /// FitStart, FitEnd and Matrix.
        /// </summary>
        public sealed class ScaleType : Java.Lang.Object
        {
            private readonly string name;

            private ScaleType(string name)
            {
                this.name = name;
            }

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");

            public static ScaleType CenterInside { get; } = new ScaleType("CENTER_INSIDE");

            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");

            public override string ToString() => name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool Indeterminate { get; set; }

        public int Max { get; set; } = 100;

        /// <summary>
        /// Any value is stored as given, while Android clamps progress to the range 0 to Max.
        /// </summary>
        public int Progress { get; set; }
    }

    public class Space : View
    {
        public Space(Context context) : base(context)
        {
        }

        public Space(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public abstract class AbsListView : ViewGroup
    {
        protected AbsListView(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Orientation Orientation { get; set; }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height, float weight = 0f) : base(width, height)
            {
                Weight = weight;
            }

            public float Weight { get; set; }
        }
    }

    /// <summary>Records its menu's items and whether it is showing; the device taps an item with PerformItemClick.</summary>
    public class PopupMenu : Java.Lang.Object
    {
        private readonly Context context;

        public PopupMenu(Context context, View anchor)
        {
            this.context = context;
            Anchor = anchor;
        }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        /// <summary>The popup menus showing, for the device.</summary>
        public static IList<PopupMenu> Showing { get; } = new List<PopupMenu>();

        public View Anchor { get; }

        public IMenu Menu { get; } = new Views.Menu();

        public void Inflate(int menuRes) => new MenuInflater(context).Inflate(menuRes, Menu);

        public void Show() => Showing.Add(this);

        public void Dismiss() => Showing.Remove(this);

        public bool PerformItemClick(IMenuItem item)
        {
            Dismiss();
            var args = new MenuItemClickEventArgs(true, item);
            MenuItemClick?.Invoke(this, args);
            return MenuItemClick != null && args.Handled;
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item)
            {
                Handled = handled;
                Item = item;
            }

            public bool Handled { get; set; }

            public IMenuItem Item { get; }
        }
    }

    /// <summary>Records the texts shown.</summary>
    public class Toast : Java.Lang.Object
    {
        private Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        /// <summary>The toasts shown, oldest first.</summary>
        public static IList<Toast> Shown { get; } = new List<Toast>();

        public string Text { get; }

        public ToastLength Duration { get; }

        /// <summary>
        /// The context is ignored and nothing is displayed; Show only appends the toast to Shown.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text, duration);

        public void Show() => Shown.Add(this);
    }
}
