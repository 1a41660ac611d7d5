/*
 * Caches the screen's size in physical pixels and in density-independent units, plus its density,
 * and derives a default page width and margin from them. The constructor publishes the instance
 * through a static property and measures once. OnScreenUpdated must run again after a
 * configuration change, because every size property reads fields that only it sets. Pixel sizes
 * use the real display size where the API allows it, while dip sizes come from the display
 * metrics.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Shared.Core.Infrastructure.Screen;

namespace Shared.Android.Infrastructure.Screen
{
    public class AndroidScreen : IScreen
    {
        private const int MinHorizontalMarginDip = 20; //Minimal margin that should be between the screen side and the card in dip;
        private Context applicationContext;
        private int dipScreenWidth;
        private int dipScreenHeight;
        private int pixelsScreenWidth;
        private int pixelsScreenHeight;
        private double screenDensity;

        public AndroidScreen(Context applicationContext)
        {
            // Instance is overwritten by each new AndroidScreen, so the one constructed last is
            // the one exposed.
            AndroidScreen.Instance = this;
            this.applicationContext = applicationContext;
            OnScreenUpdated();
        }

        public static AndroidScreen Instance { get; private set; }

        public int SmallScreenWidth => 500;

        public bool IsSmallScreen => WidthDip < SmallScreenWidth;

        public double WidthDip => this.dipScreenWidth;

        public double HeightDip => this.dipScreenHeight;

        public double WidthPixels => this.pixelsScreenWidth;

        public double HeightPixels => this.pixelsScreenHeight;

        public double ScaleFactor => this.screenDensity;

        public bool IsLandscape => WidthDip > HeightDip;

        public double DefaultPageWidthDip { get; private set; }

        public double DefaultPageWidthPx { get; private set; }

        public double DefaultPageMarginDip { get; private set; }

        public double DefaultPageMarginPx { get; private set; }

        public bool IsTablet { get; private set; }

        public async Task<string> CaptureScreenShotAsync()
        {
            // No image is captured here; only a file name is returned, built from a fixed prefix
            // and the current tick count.
            return await Task.FromResult("ScreenShot_" + System.DateTime.Now.Ticks + ".png");
        }

        public ScreenSize GetScreenResolution()
        {
            DisplayMetrics displayMetrics = applicationContext.Resources.DisplayMetrics;

            return new ScreenSize
            {
                Height = displayMetrics.HeightPixels,
                Width = displayMetrics.WidthPixels
        };
        }

        /// <summary>
        /// Should be called whenever the screen configuration changes to re-evaluate the dimensions;
        /// </summary>
        public void OnScreenUpdated()
        {
            DisplayMetrics displayMetrics = applicationContext.Resources.DisplayMetrics;
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                IWindowManager windowManager = applicationContext.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
                global::Android.Graphics.Point size = new global::Android.Graphics.Point();
                // GetRealSize reports the full display without subtracting system decorations, so
                // these pixel values can exceed the display-metric sizes used for the dip values
                // below.
                windowManager.DefaultDisplay.GetRealSize(size);
                this.pixelsScreenWidth = size.X;
                this.pixelsScreenHeight = size.Y;
            }
            else
            {
                
                this.pixelsScreenWidth = displayMetrics.WidthPixels;
                this.pixelsScreenHeight = displayMetrics.HeightPixels;
            }

            this.screenDensity = displayMetrics.Density;
            // The ratio is the density dpi over the default of 160 dpi. For example, 480 dpi gives
            // 3, so a display-metric width of 1080 pixels becomes 360 dip.
            float ratio = (float)displayMetrics.DensityDpi / (float)DisplayMetricsDensity.Default;
            this.dipScreenWidth = (int)Math.Round((double)displayMetrics.WidthPixels / ratio);
            this.dipScreenHeight = (int)Math.Round((double)displayMetrics.HeightPixels / ratio);

            SetDefaultProperties(ratio);
        }

        private void SetDefaultProperties(float ratio)
        {
            DefaultPageMarginDip = MinHorizontalMarginDip;
            // With the 20 dip margin and a ratio of 3, the margin is 60 px. A real width of 1080
            // px then gives a page width of 1080 - 120 = 960 px, which is 320 dip.
            DefaultPageMarginPx = DefaultPageMarginDip * ratio;
            DefaultPageWidthPx = (int)WidthPixels - 2 *DefaultPageMarginPx;
            DefaultPageWidthDip = DefaultPageWidthPx / ratio;

            // Tablet mode is read from a boolean resource, not derived from the measured width or
            // from SmallScreenWidth.
            IsTablet = this.applicationContext.Resources.GetBoolean(Resource.Boolean.shouldApplyTabletLayout);
        }
    }
}
