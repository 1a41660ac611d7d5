// Stand-in for the Android.Graphics namespace of Mono.Android: colors, rectangles, matrices and bitmaps hold
// their values (a bitmap its size, config and flags, not pixels); nothing is rendered, so canvas drawing and
// drawables' Draw do nothing.
using System;
using System.Globalization;
using Android.Runtime;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(int r, int g, int b, int a = 255) : this((a << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff))
        {
        }

        public static Color Black => new Color(unchecked((int)0xff000000));

        public static Color White => new Color(unchecked((int)0xffffffff));

        public static Color Transparent => new Color(0);

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are accepted, so a color name such as "red" throws here, while
            // Android's ParseColor also knows a set of names.
            if (colorString == null || colorString.Length != 7 && colorString.Length != 9 || colorString[0] != '#'
                || !uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var value))
            {
                throw new ArgumentException("Unknown color: " + colorString);
            }

            return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xff000000 : value)));
        }

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8", CultureInfo.InvariantCulture);
    }

    public class Point : Java.Lang.Object
    {
        public int X { get; set; }

        public int Y { get; set; }

        public void Set(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        public float ExactCenterX() => (Left + Right) * 0.5f;

        public float ExactCenterY() => (Top + Bottom) * 0.5f;

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public bool Contains(Rect r)
        {
            return Left < Right && Top < Bottom && Left <= r.Left && Top <= r.Top && Right >= r.Right && Bottom >= r.Bottom;
        }

        public bool Intersects(int left, int top, int right, int bottom)
        {
            return Left < right && left < Right && Top < bottom && top < Bottom;
        }

        public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";
    }

    public class Matrix : Java.Lang.Object
    {
        public float ScaleX { get; private set; } = 1f;

        public float ScaleY { get; private set; } = 1f;

        public float TranslateX { get; private set; }

        public float TranslateY { get; private set; }

        public void SetScale(float sx, float sy)
        {
            (ScaleX, ScaleY, TranslateX, TranslateY) = (sx, sy, 0f, 0f);
        }

        public bool PostTranslate(float dx, float dy)
        {
            TranslateX += dx;
            TranslateY += dy;
            return true;
        }
    }

    [Flags]
    public enum PaintFlags
    {
        FilterBitmap = 2,
        Dither = 4
    }

    public class ColorFilter : Java.Lang.Object
    {
    }

    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(int mul, int add)
        {
            Mul = mul;
            Add = add;
        }

        public int Mul { get; }

        public int Add { get; }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public PaintFlags Flags { get; }

        public ColorFilter ColorFilter { get; private set; }

        public ColorFilter SetColorFilter(ColorFilter filter) => ColorFilter = filter;
    }

    public class Bitmap : Java.Lang.Object
    {
        private Bitmap(int width, int height, Config config)
        {
            Reconfigure(width, height, config);
            AllocationByteCount = ByteCount;
            HasAlpha = config != Config.Rgb565;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool HasAlpha { get; set; }

        public bool IsMutable => true;

        public bool IsRecycled { get; private set; }

        public bool IsPremultiplied { get; private set; } = true;

        /// <summary>The color the whole bitmap was last erased to.</summary>
        public int ErasedColor { get; private set; }

        public int ByteCount => Width * Height * config.BytesPerPixel;

        public int AllocationByteCount { get; private set; }

        private Config config;

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }

            return new Bitmap(width, height, config ?? Config.Argb8888);
        }

        public Config GetConfig() => config;

        public void Reconfigure(int width, int height, Config config)
        {
            if (AllocationByteCount > 0 && width * height * config.BytesPerPixel > AllocationByteCount)
            {
                throw new ArgumentException("Reconfiguring the bitmap needs more bytes than it has");
            }

            (Width, Height, this.config) = (width, height, config);
        }

        /// <summary>
        /// Only records the color; there are no pixels to fill.
        /// </summary>
        public void EraseColor(int c) => ErasedColor = c;

        public void SetPremultiplied(bool premultiplied) => IsPremultiplied = premultiplied;

        /// <summary>
        /// Only sets the flag, so size, config and the other properties still answer as before,
        /// whereas Android frees the bitmap's pixels.
        /// </summary>
        public void Recycle() => IsRecycled = true;

        public override string ToString() => $"Bitmap({Width}x{Height}, {config})";

        public sealed class Config : Java.Lang.Object
        {
            private readonly string name;

            private Config(string name, int bytesPerPixel)
            {
                this.name = name;
                BytesPerPixel = bytesPerPixel;
            }

            public static Config Alpha8 { get; } = new Config("ALPHA_8", 1);

            public static Config Rgb565 { get; } = new Config("RGB_565", 2);

            public static Config Argb4444 { get; } = new Config("ARGB_4444", 2);

            public static Config Argb8888 { get; } = new Config("ARGB_8888", 4);

            public static Config RgbaF16 { get; } = new Config("RGBA_F16", 8);

            public static Config Hardware { get; } = new Config("HARDWARE", 4);

            internal int BytesPerPixel { get; }

            public static Config[] Values() => new[] { Alpha8, Rgb565, Argb4444, Argb8888, RgbaF16, Hardware };

            public override string ToString() => name;
        }
    }

    /// <summary>Draws nothing: there is no renderer; it only knows the bitmap it draws into.</summary>
    public class Canvas : Java.Lang.Object
    {
        public Canvas()
        {
        }

        public Canvas(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }

        public void SetBitmap(Bitmap bitmap) => Bitmap = bitmap;

        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
        }

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        protected Drawable()
        {
        }

        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public interface ICallback : IJavaObject
        {
        }

        public int Alpha { get; private set; } = 255;

        public ICallback Callback { get; private set; }

        public void SetCallback(ICallback cb) => Callback = cb;

        /// <summary>The tint color set with DrawableCompat.SetTint, if any.</summary>
        public Color? Tint { get; set; }

        public virtual void SetAlpha(int alpha) => Alpha = alpha;

        public abstract void Draw(Canvas canvas);

        /// <summary>
        /// Does nothing; Android's InvalidateSelf asks the Callback set with SetCallback to
        /// invalidate the drawable.
        /// </summary>
        public void InvalidateSelf()
        {
        }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }

        public override void Draw(Canvas canvas)
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// res is ignored; Android uses it to set the drawable's target density.
        /// </summary>
        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }

        public override void Draw(Canvas canvas)
        {
        }
    }

    public class LayerDrawable : Drawable
    {
        private readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
        }

        public int NumberOfLayers => layers.Length;

        public Drawable GetDrawable(int index) => layers[index];

        public override void Draw(Canvas canvas)
        {
            foreach (var layer in layers)
            {
                layer?.Draw(canvas);
            }
        }
    }
}
