/*
 * Wraps Android image views that load remote images through Glide, rewriting resizer URLs to fit
 * the view and the GPU texture limit before starting a preload. Setting ImageUrl runs Cleanup,
 * then the subclass SetImage, which builds request options and stores the preload target. Glide
 * results come back through GlideImageRequestComplete handlers into SetMainDrawable or
 * SetThumbnailDrawable, which cross-fade drawables via CustomTransitionDrawable. The base class
 * keeps the current target, drawable and transition drawable, and releases them on Cleanup or
 * Dispose. Static GlideLogger counters track how many images are set, cleared and active.
 */
using System;
using System.Diagnostics;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using AndroidX.AppCompat.Widget;
using Bumptech.Glide;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;
using Java.Lang;
using Shared.Android.Controls.Glide;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core;
using Shared.Core.Infrastructure.Launch;
using Object = Java.Lang.Object;
using Resource = App.Resource;

namespace Shared.Android.Controls
{
    /// <summary>
    /// Image view that can show a placeholder colour and a blurred low-resolution thumbnail before
    /// the main image, fading between the stages.
    /// </summary>
    [Register("android.controls.GlideImageView")]
    public class GlideImageView : GlideImageViewBase<GlideBlurTransformation>
    {
        private const bool AllowThumbnails = true;
        private const bool AllowPlaceHolders = true;
        /// <summary>
        /// Width in pixels requested for the thumbnail; its height follows the image or layout
        /// aspect ratio.
        /// </summary>
        private const int ImageThumbnailSize = 32;
        private const long TransitionDurationMs = 300L;
        /// <summary>
        /// The two staged durations apply when a thumbnail sits between the placeholder and the
        /// main image; 300 ms applies to a direct placeholder-to-main fade.
        /// </summary>
        private const long TransitionDurationPlaceholderToThumbMs = 150L;
        private const long TransitionDurationThumbToMainMs = 100L;
        
        /// <summary>
        /// Static, so the colour is read from the theme once and reused by every later instance.
        /// </summary>
        private static Color? placeHolderColor;
        /// <summary>
        /// Only set by ApplyAttributes, which the base runs solely from the (context, attrs)
        /// constructor, so the other constructors leave placeholders and thumbnails off.
        /// </summary>
        private bool usePlaceholders;
        private bool useThumbnails;
        private PreloadTarget thumbTarget;
        private Drawable thumbDrawable;
        private Drawable placeHolderDrawable;
        /// <summary>
        /// True while a placeholder-to-thumbnail fade runs; it stops SetMainDrawable from starting
        /// the thumbnail-to-main fade early, since the fade's completion callback does that.
        /// </summary>
        private bool transitioning;
        /// <summary>
        /// Routes thumbnail load results to SetThumbnailDrawable and clears to
        /// ClearThumbnailDrawable; null when Initialize found no valid context.
        /// </summary>
        private GlideImageRequestComplete thumbImageLoadCompleteHandler;

        /// <summary>
        /// The base constructor has already run ApplyAttributes and Initialize here, so
        /// usePlaceholders and the cached colour are available when the background is set.
        /// </summary>
        public GlideImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (usePlaceholders && placeHolderColor.HasValue)
            {
                placeHolderDrawable = new ColorDrawable(placeHolderColor.Value);
                Background = placeHolderDrawable;
            }
        }

        /// <summary>
        /// This constructor and the ones below leave usePlaceholders false, so no placeholder
        /// background is installed.
        /// </summary>
        public GlideImageView(Context context) : base(context){}

        protected GlideImageView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public GlideImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// The base call blanks the image and background; the thumbnail state is then released and
        /// the transition flag reset so a new load starts from scratch.
        /// </summary>
        protected override void Cleanup(bool disposing)
        {
            base.Cleanup(disposing);
            thumbTarget = DisposeTarget(thumbTarget);
            thumbDrawable = DisposeDrawable(thumbDrawable);
            transitioning = false;
            
            // Restores the placeholder colour the base just removed, so a recycled view shows it
            // while the next image loads; skipped on dispose because the drawable is about to be
            // released.
            if (!disposing && usePlaceholders && placeHolderDrawable != null)
            {
                Background = placeHolderDrawable;
            }
        }

        /// <summary>
        /// The base Dispose calls Cleanup(true), which dispatches to the override above, before the
        /// placeholder and thumbnail handler are disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                placeHolderDrawable?.Dispose();
                placeHolderDrawable = null;
                thumbImageLoadCompleteHandler?.Dispose();
                thumbImageLoadCompleteHandler = null;
            }
        }

        protected override void ApplyAttributes(Context context, IAttributeSet attrs)
        {
            var ta = context.ObtainStyledAttributes(attrs, Resource.Styleable.GlideImageView);
            // Placeholders default to on and thumbnails to off when the layout does not set the
            // attributes.
            usePlaceholders = ta.GetBoolean(Resource.Styleable.GlideImageView_gliw_UsePlaceholders, AllowPlaceHolders);
            useThumbnails = ta.GetBoolean(Resource.Styleable.GlideImageView_gliw_UseThumbnails, false);
            ta.Recycle();
        }

        /// <summary>
        /// The base Initialize creates the main-image handler; when it reports no valid context,
        /// the thumbnail handler and colour lookup are skipped too.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            if (!BaseInitialized)
            {
                return;
            }
            thumbImageLoadCompleteHandler = new GlideImageRequestComplete(SetThumbnailDrawable, ClearThumbnailDrawable);

            // Falls back to black when the theme does not define the placeholder attribute.
            if (!placeHolderColor.HasValue)
            {
                placeHolderColor = ResourceUtilities.GetColorFromAttributeId(Context, Resource.Attribute.PlaceHolderBackground, Color.Black);
            }
        }

        /// <summary>
        /// Returns false without starting a load when no live activity context exists, so ImageUrl
        /// leaves the view with no URL.
        /// </summary>
        protected override bool SetImage(string url)
        {
            var context = GetValidContext();
            if (context == null)
            {
                return false;
            }
            using (var requestOptions = RequestOptions.PriorityOf(ImagePriority))
            {
                SetDiskCachingAndImageFormat(requestOptions);
                ApplyTransforms(requestOptions, false);

                // The URL's own width and height give the aspect ratio; if either is missing the
                // ratio stays 1. Example: a 1200x800 image gives 0.6667, and a 4096 texture limit
                // gives a height of 2730.
                var maxTextureSize = GlideModule.MaxTextureSize.Value;
                IImageProtocalParts mainParts = new ImageProtocolParts(ProtocolUriUtil.ParseCustomProtocolUri(url));
                var heightRatio = 1f;
                if (mainParts.ImageWidth > 0 && mainParts.ImageHeight > 0)
                {
                    heightRatio = (float) mainParts.ImageHeight / mainParts.ImageWidth;
                }

                int height = (int) (maxTextureSize * heightRatio);
                // A laid-out view with a fixed positive size asks Glide to decode to that size and
                // rewrites the URL against the view size and texture limits.
                if (LayoutParameters != null && LayoutParameters.Width > 0 && LayoutParameters.Height > 0)
                {
                    if (ShouldAllowRequestOverride)
                    {
                        requestOptions.Override(LayoutParameters.Width, LayoutParameters.Height);
                    }

                    var dimFunc = new UrlFixedDimension(LayoutParameters.Width, LayoutParameters.Height, maxTextureSize, height);
                    ModifyResizerUrl(mainParts, dimFunc, out url);
                }
                else
                {
                    // Without a fixed layout size the URL dimensions are only passed through the
                    // clamp against the texture limit and derived height, and the possibly
                    // adjusted URL size becomes the decode override.
                    var dimFunc = new UrlClampDimension(maxTextureSize, height);
                    ModifyResizerUrl(mainParts, dimFunc, out url);
                    // Reads the dimensions after ModifyResizerUrl, so the override uses the
                    // clamped values.
                    if (ShouldAllowRequestOverride && mainParts.ImageWidth > 0 && mainParts.ImageHeight > 0)
                    {
                        requestOptions.Override(mainParts.ImageWidth, mainParts.ImageHeight);
                    }
                }

                // The thumbnail preload is started first; both results arrive later through their
                // handlers in whatever order Glide completes them.
                using (var requestManager = Bumptech.Glide.Glide.With(context))
                {
                    var requestBuilderThumb = useThumbnails ? GetThumbnailRequest(requestManager, mainParts) : null;
                    if (requestBuilderThumb != null)
                    {
                        // Stored so Cleanup can clear and dispose the thumbnail request when the
                        // URL changes.
                        thumbTarget = (PreloadTarget) requestBuilderThumb.Preload();
                    }
                    var requestBuilderMain = requestManager.Load((Object)url);
                    requestBuilderMain.Listener(mainImageLoadCompleteHandler);
                    requestBuilderMain.Apply(requestOptions);
                    // The target is kept so the next Cleanup can clear it; the result itself is
                    // delivered through mainImageLoadCompleteHandler.
                    mainTarget = (PreloadTarget) requestBuilderMain.Preload();
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a small, high-priority, blurred request for the same image, or returns null when
        /// the URL cannot be resized.
        /// </summary>
        private RequestBuilder GetThumbnailRequest(RequestManager requestManager, IImageProtocalParts protocolParts)
        {
            // Thumbnails are built only for URLs whose controller part contains one of two
            // resizing hosts; any other host gets none.
            if (!protocolParts.Controller.Contains("akamaized.net") &&
                !protocolParts.Controller.Contains("images.taboola.com"))
            {
                return null;
            }

            string thumbnailUrl;
            var heightRatio = 1f;
            if (protocolParts.ImageWidth > 0 && protocolParts.ImageHeight > 0)
            {
                heightRatio = (float) protocolParts.ImageHeight / protocolParts.ImageWidth;
            }
            // The layout aspect ratio wins over the image's own ratio when both are known.
            // Example: a 300x150 view gives 0.5, so the thumbnail is requested at 32x16.
            if (LayoutParameters != null && LayoutParameters.Width > 0 && LayoutParameters.Height > 0)
            {
                heightRatio = (float) LayoutParameters.Height / LayoutParameters.Width;
            }

            var dimFunc = new UrlFixedDimension(ImageThumbnailSize, (int) (ImageThumbnailSize * heightRatio),
                ImageThumbnailSize, (int) (ImageThumbnailSize * heightRatio));

            RequestBuilder requestBuilderThumb = null;
            // When ModifyResizerUrl changes no dimension, no smaller image would be fetched, so no
            // thumbnail request is built.
            if (ModifyResizerUrl(protocolParts, dimFunc, out thumbnailUrl))
            {
                using (var requestOptions = RequestOptions.PriorityOf(Priority.High))
                {
                    SetDiskCachingAndImageFormat(requestOptions);
                    // True asks ApplyTransforms to add the blur transform, so the thumbnail
                    // appears blurred under the main image.
                    ApplyTransforms(requestOptions, true);

                    if (ShouldAllowRequestOverride && LayoutParameters != null && LayoutParameters.Width > 0 && LayoutParameters.Height > 0)
                    {
                        requestOptions.Override(LayoutParameters.Width, LayoutParameters.Height);
                    }

                    requestBuilderThumb = requestManager.Load((Object)thumbnailUrl);
                    requestBuilderThumb.Listener(thumbImageLoadCompleteHandler);
                    requestBuilderThumb = requestBuilderThumb.Apply(requestOptions);
                }
            }

            return requestBuilderThumb;
        }

        /// <summary>
        /// Chooses the display path for a finished main image: placeholder fade, thumbnail fade, or
        /// direct display.
        /// </summary>
        protected override void SetMainDrawable(ITarget target, Drawable drawable, bool transitionAllowed)
        {
            // The previous main drawable is disposed before anything else, including when the
            // activity turns out to be gone.
            mainDrawable = DisposeDrawable(mainDrawable);
            if (!IsValidActivity())
            {
                mainDrawable = null;
                return;
            }
            mainDrawable = drawable;
            if (ShouldAllowTransition && transitionAllowed && mainDrawable != null)
            {
                // No thumbnail yet: fade from the placeholder colour if one is in use, otherwise
                // fall through to direct display.
                if (thumbDrawable == null)
                {
                    if (usePlaceholders && placeHolderDrawable != null)
                    {
                        Background = null;
                        transitioning = true;
                        DoTransition(placeHolderDrawable, mainDrawable, TransitionDurationMs, null);
                        return;
                    }
                }
                else if(useThumbnails)
                {
                    // A thumbnail is showing; if its own fade from the placeholder is still
                    // running, its completion callback performs the thumbnail-to-main fade
                    // instead.
                    if (!transitioning)
                    {
                        DoThumbToMainTransition();
                    }
                    return;
                }
            }

            // A single-layer transition drawable is still stored so ClearTransitionDrawable can
            // detach its callbacks later.
            if (ShouldAllowTransition)
            {
                CustomTransitionDrawable transition = new CustomTransitionDrawable(new[] {mainDrawable}, null);
                SetImageDrawable(transition);
                SetTransitionDrawable(transition);
            }
            else
            {
                SetImageDrawable(mainDrawable);
            }
        }

        /// <summary>
        /// Called by the thumbnail handler when Glide clears its target; only the thumbnail
        /// reference is released.
        /// </summary>
        protected virtual void ClearThumbnailDrawable(ITarget target)
        {
            thumbDrawable = DisposeDrawable(thumbDrawable);
        }

        /// <summary>
        /// Shows the thumbnail only while no main image has arrived; a late thumbnail is kept but
        /// not displayed.
        /// </summary>
        private void SetThumbnailDrawable(ITarget target, Drawable drawable, bool transitionAllowed)
        {
            thumbDrawable = DisposeDrawable(thumbDrawable);
            if (!IsValidActivity())
            {
                thumbDrawable = null;
                return;
            }
            thumbDrawable = drawable;
            if (mainDrawable == null)
            {
                // Fades from the placeholder to the thumbnail in 150 ms and chains the
                // thumbnail-to-main fade, which does nothing unless the main image has arrived by
                // then.
                if (ShouldAllowTransition && transitionAllowed && thumbDrawable != null && usePlaceholders && placeHolderDrawable != null)
                {
                    Background = null;
                    transitioning = true;
                    DoTransition(placeHolderDrawable, thumbDrawable, TransitionDurationPlaceholderToThumbMs,
                        ()=>{
                            DoThumbToMainTransition();
                        });
                }
                else
                {
                    if (ShouldAllowTransition)
                    {
                        CustomTransitionDrawable transition = new CustomTransitionDrawable(new[] {thumbDrawable}, null);
                        SetImageDrawable(transition);
                        SetTransitionDrawable(transition);
                    }
                    else
                    {
                        SetImageDrawable(thumbDrawable);
                    }
                }
            }
        }

        /// <summary>
        /// Runs either from SetMainDrawable or from the end of the placeholder-to-thumbnail fade.
        /// </summary>
        private void DoThumbToMainTransition()
        {
            if (!IsValidActivity())
            {
                return;
            }
            // If the main image is not there yet, the flag is still cleared so SetMainDrawable
            // performs the fade when it arrives.
            if (mainDrawable != null && thumbDrawable != null)
            {
                DoTransition(thumbDrawable, mainDrawable, TransitionDurationThumbToMainMs, null);
            }
            transitioning = false;
        }
    }

    /// <summary>
    /// Shared base: owns the main Glide request, main drawable, transition drawable and click and
    /// logging hooks; T picks the bitmap transform used for scaling and blur.
    /// </summary>
    public abstract class GlideImageViewBase<T> : AppCompatImageView, IGlideImageViewBase where T : BitmapTransformationBase, new()
    {
        protected enum DecoderFormat
        {
            PreferArgb8888,
            PreferArgb8888DisallowHardware,
            PreferRgb565
        }

        protected const bool AllowDiskCaching = true;
        protected const bool AllowMemCaching = true;
        protected const bool ForceBlur = false;
        protected const bool AllowTransforms = true;
        protected const bool AllowTransition = true;
        protected const bool AllowRequestOverride = true;
        protected const bool AllowThreadedSetImage = false;
        /// <summary>
        /// Decoding defaults to RGB565, which uses half the memory of ARGB8888 per pixel.
        /// </summary>
        protected const DecoderFormat DecodedFormat = DecoderFormat.PreferRgb565;

        protected string imageUrl;
        private Action<int> imageClicked;
        private Action<string,string> logSetImageAction;
        private Action<string,string> logCleanUpAction;

        protected IRunnable runnable;
        protected PreloadTarget mainTarget;
        protected Drawable mainDrawable;
        protected CustomTransitionDrawable transitionDrawable;
        /// <summary>
        /// Created in Initialize and passed as the Glide listener for main requests; routes results
        /// to SetMainDrawable and clears to ClearMainDrawable.
        /// </summary>
        protected GlideImageRequestComplete mainImageLoadCompleteHandler;

        /// <summary>
        /// Built on first use so views that need no transform never create one.
        /// </summary>
        protected Lazy<ImageViewTransforms<T>> imageTransforms = new Lazy<ImageViewTransforms<T>>(() => new ImageViewTransforms<T>());
        /// <summary>
        /// False when Initialize found no live activity; subclasses check it to skip their own
        /// setup.
        /// </summary>
        protected bool BaseInitialized { get; private set; }
        
        protected abstract bool SetImage(string url);
        protected abstract void ApplyAttributes(Context context, IAttributeSet attrs);
        
        public Priority ImagePriority { get; set; } = Priority.Normal;
        protected bool ShouldAllowRequestOverride => AllowRequestOverride;
        protected bool ShouldAllowTransition => AllowTransition;
        public string LogImageType { get; set; } = "Unknown";
        
        /// <summary>
        /// Virtual ApplyAttributes and Initialize run here, before any subclass constructor body,
        /// so overrides must not rely on state their constructors set.
        /// </summary>
        protected GlideImageViewBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ApplyAttributes(context, attrs);
            Initialize();
        }

        protected GlideImageViewBase(Context context) : base(context)
        {
            Initialize();
        }

        protected GlideImageViewBase(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        protected GlideImageViewBase(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        /// <summary>
        /// Setting a new value always clears the current image first; an empty or whitespace value
        /// leaves the view cleared.
        /// </summary>
        public string ImageUrl
        {
            get { return imageUrl; }
            set
            {
                if (imageUrl != value)
                {
                    Cleanup(false);

                    if (string.IsNullOrWhiteSpace(value))
                    {
                        return;
                    }

                    // The URL is stored and counted only when SetImage started a load, keeping the
                    // set, clear and active counters balanced with Cleanup.
                    if (SetImage(value))
                    {
                        imageUrl = value;
                        LogSetImageAction?.Invoke(LogImageType, imageUrl);
                        GlideLogger.GlideImageViewSetImageCount++;
                        GlideLogger.GlideImageViewActiveImageCount++;
                    }
                }
            }
        }
        
        public int ImageIndex { get; set; }
        
        public bool ShouldAllowThreadedSetImage => AllowThreadedSetImage;

        /// <summary>
        /// The handler is detached before reattaching so repeated assignments never subscribe it
        /// twice.
        /// </summary>
        public Action<int> ImageClicked
        {
            get { return imageClicked; }
            set
            {
                imageClicked = value;
                Click -= ImageClickedHandler;
                if (value != null)
                {
                    Click += ImageClickedHandler;
                }
            }
        }
        
        /// <summary>
        /// Can be assigned only once and only before any image URL is set, so every set and cleanup
        /// call is logged to the same callback.
        /// </summary>
        public Action<string,string> LogSetImageAction
        {
            get { return logSetImageAction; }
            set
            {
                if(logSetImageAction != null)
                {
                    throw new InvalidOperationException("logSetImageAction already set!");
                }
                if (!string.IsNullOrWhiteSpace(imageUrl))
                {
                    throw new InvalidOperationException("logSetImageAction imageUrl already set!");
                }
                logSetImageAction = value;
            }
        }
        
        public Action<string,string> LogCleanUpAction
        {
            get { return logCleanUpAction; }
            set
            {
                if (logCleanUpAction != null)
                {
                    throw new InvalidOperationException("logCleanUpAction already set!");
                }
                if (!string.IsNullOrWhiteSpace(imageUrl))
                {
                    throw new InvalidOperationException("logCleanUpAction imageUrl already set!");
                }
                logCleanUpAction = value;
            }
        }

        public void ImageClickedHandler(object sender, EventArgs args)
        {
            imageClicked?.Invoke(ImageIndex);
        }

        /// <summary>
        /// Public entry for callers such as list adapters to release the image without disposing
        /// the view.
        /// </summary>
        public void Cleanup()
        {
            Cleanup(false);
        }

        /// <summary>
        /// On dispose the view is not touched; otherwise image, bitmap and background are cleared
        /// so no stale image shows.
        /// </summary>
        protected virtual void Cleanup(bool disposing)
        {
            if (!disposing)
            {
                SetImageDrawable(null);
                SetImageBitmap(null);
                Background = null;
            }
            if (disposing)
            {
                Click -= ImageClickedHandler;
            }
            mainTarget = DisposeTarget(mainTarget);
            ClearTransitionDrawable();
            mainDrawable = DisposeDrawable(mainDrawable);
            // Counts a clear only when a URL was active, so clearing an empty view never drives
            // the active count below zero.
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                LogCleanUpAction?.Invoke(LogImageType, imageUrl);
                imageUrl = null;
                GlideLogger.GlideImageViewClearImageCount++;
                GlideLogger.GlideImageViewActiveImageCount--;
            }
            CheckGlideImageCounts();
        }

        /// <summary>
        /// Conditional on DEBUG, so calls to this method are removed entirely from other builds.
        /// </summary>
        [Conditional("DEBUG")]
        private static void CheckGlideImageCounts()
        {
            if (GlideLogger.GlideImageViewActiveImageCount < 0)
            {
                throw new InvalidOperationException($"GlideImageView - cleared image before we loaded it! SetImage Count {GlideLogger.GlideImageViewSetImageCount}, SetImage(null) Count {GlideLogger.GlideImageViewClearImageCount}, Active Image Count {GlideLogger.GlideImageViewActiveImageCount}");
            }
            // Invariant: every image set is either still active or was cleared. Example: 10 sets
            // and 4 clears require 6 active.
            if (GlideLogger.GlideImageViewActiveImageCount + GlideLogger.GlideImageViewClearImageCount != GlideLogger.GlideImageViewSetImageCount)
            {
                throw new InvalidOperationException($"GlideImageView - ImageCount tracking mismatch! SetImage Count {GlideLogger.GlideImageViewSetImageCount}, SetImage(null) Count {GlideLogger.GlideImageViewClearImageCount}, Active Image Count {GlideLogger.GlideImageViewActiveImageCount}");
            }
        }

        /// <summary>
        /// Cleanup(true) reaches the subclass override first, so subclass state is released before
        /// the base handler is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Cleanup(disposing);
                ImageClicked = null;
                mainImageLoadCompleteHandler?.Dispose();
                mainImageLoadCompleteHandler = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Always returns null, so callers assign the result back to the field to dispose and clear
        /// in one step.
        /// </summary>
        protected Drawable DisposeDrawable(Drawable drawable)
        {
            drawable?.Dispose();
            return null;
        }

        /// <summary>
        /// Returns a usable context or null. A direct Activity counts only if it is neither
        /// destroyed nor finishing; other contexts are unwrapped toward an Activity before
        /// ActivityHelper judges them.
        /// </summary>
        protected Context GetValidContext()
        {
            if (Context is global::Android.App.Activity activity)
            {
                if (activity.IsDestroyed || activity.IsFinishing)
                {
                    return null;
                }
                return Context;
            }
            var context = Context;
            // Bounds the unwrapping: the counter hits zero on the tenth pass, so at most nine
            // BaseContext steps are taken before the check below runs on whatever was reached.
            var maxLoop = 10;
            while (context is ContextWrapper wrapperContext && !(context is global::Android.App.Activity))
            {
                maxLoop -= 1;
                if (maxLoop <= 0)
                {
                    break;
                }
                context = wrapperContext.BaseContext;
            }
            if (!ActivityHelper.IsValidActivity(context))
            {
                return null;
            }
            return context;
        }
        
        protected bool IsValidActivity()
        {
            return GetValidContext() != null;
        }

        /// <summary>
        /// Shared by main and thumbnail requests so both use the automatic disk cache strategy, the
        /// memory cache and the same decode format.
        /// </summary>
        protected void SetDiskCachingAndImageFormat(RequestOptions requestOptions)
        {
            requestOptions.InvokeDiskCacheStrategy(DiskCacheStrategy.Automatic);
            requestOptions.SkipMemoryCache(false);
            requestOptions.Format(ConvertDecoderOption(DecodedFormat));
        }
        
        protected DecodeFormat ConvertDecoderOption(DecoderFormat format)
        {
            switch (format)
            {
                case DecoderFormat.PreferArgb8888:
                    return DecodeFormat.PreferArgb8888;
                
                case DecoderFormat.PreferArgb8888DisallowHardware:
                    return DecodeFormat.PreferArgb8888DisallowHardware;
                
                case DecoderFormat.PreferRgb565:
                    return DecodeFormat.PreferRgb565;
                
                // Any unlisted value falls back to RGB565, matching the default format.
                default:
                    return DecodeFormat.PreferRgb565;
            }
        }
        
        /// <summary>
        /// Rewrites a parsed resizer URL through dimensionFunc. Only positive dimensions are
        /// adjusted, and the URL is rebuilt only when one actually changed. The out value is
        /// OriginalUri after that optional rebuild, and the return value tells whether anything
        /// changed. The parts object is modified in place, so callers read the adjusted width and
        /// height from it afterwards.
        /// </summary>
        internal bool ModifyResizerUrl(IImageProtocalParts protocolParts, IUrlDimensionChanger dimensionFunc, out string moddedUrl)
        {
            bool performedDimensionChange = false;
            
            bool widthOK = protocolParts.ImageWidth > 0;
            bool heightOK = protocolParts.ImageHeight > 0;

            // With neither dimension known, nothing is adjusted and the input URL is returned as
            // parsed.
            if (widthOK || heightOK)
            {
                if (widthOK)
                {
                    int newValue = dimensionFunc.AdjustWidth(protocolParts.ImageWidth);
                    if (protocolParts.ImageWidth != newValue)
                    {
                        performedDimensionChange = true;
                        protocolParts.ImageWidth = newValue;
                    }
                }
                if (heightOK)
                {
                    int newValue = dimensionFunc.AdjustHeight(protocolParts.ImageHeight);
                    if (protocolParts.ImageHeight != newValue)
                    {
                        performedDimensionChange = true;
                        protocolParts.ImageHeight = newValue;
                    }
                }

                //any dimension change requires a rebuild of the url
                if (performedDimensionChange)
                {
                    protocolParts.RebuildUrl();
                }
            }

            moddedUrl = protocolParts.OriginalUri;
            return performedDimensionChange;
        }

        /// <summary>
        /// The blur flag is tested as given when deciding whether a transform is needed, then
        /// masked by AllowTransforms before being applied.
        /// </summary>
        protected virtual void ApplyTransforms(RequestOptions requestOptions, bool applyBlur)
        {
            if (ImageViewTransforms<T>.RequiresTransform(GetScaleType(), applyBlur) &&
                imageTransforms.Value != null)
            {
                applyBlur = AllowTransforms && applyBlur;
                imageTransforms.Value.ApplyTransforms(requestOptions, GetScaleType(), applyBlur);
            }
        }

        /// <summary>
        /// Called by the main handler when Glide clears the main target; the view is blanked before
        /// the drawables it displayed are released.
        /// </summary>
        protected virtual void ClearMainDrawable(ITarget target)
        {
            SetImageDrawable(null);
            ClearTransitionDrawable();
            mainDrawable = DisposeDrawable(mainDrawable);
        }

        /// <summary>
        /// Plain display path used by subclasses without placeholders or thumbnails: the previous
        /// drawable is disposed, then the new one is shown, wrapped in a single-layer transition
        /// drawable when transitions are allowed.
        /// </summary>
        protected virtual void SetMainDrawable(ITarget target, Drawable drawable, bool transitionAllowed)
        {
            mainDrawable?.Dispose();

            if (!IsValidActivity())
            {
                mainDrawable = null;
                return;
            }

            mainDrawable = drawable;
            if (ShouldAllowTransition)
            {
                CustomTransitionDrawable transition = new CustomTransitionDrawable(new[] {mainDrawable}, null);
                SetImageDrawable(transition);
                SetTransitionDrawable(transition);
            }
            else
            {
                SetImageDrawable(mainDrawable);
            }
        }

        /// <summary>
        /// Builds a two-layer cross-fade and starts it; onTransitionCompleted is handed to
        /// CustomTransitionDrawable, which is expected to call it when the fade ends.
        /// </summary>
        protected void DoTransition(Drawable fromDrawable, Drawable toDrawable, long durationMs, Action onTransitionCompleted)
        {
            if (!IsValidActivity())
            {
                return;
            }
            var transitions = new[] { fromDrawable, toDrawable };
            var transitionDrawable = new CustomTransitionDrawable(transitions, onTransitionCompleted);
            transitionDrawable.SetCrossFadeEnabled(true);
            SetImageDrawable(transitionDrawable);
            transitionDrawable.StartTransition(durationMs);
            // Stored only after the new drawable is displayed, so the old transition drawable is
            // released after being replaced on screen.
            SetTransitionDrawable(transitionDrawable);
        }

        /// <summary>
        /// At most one transition drawable is held; the previous one is released before the new one
        /// is stored.
        /// </summary>
        protected void SetTransitionDrawable(CustomTransitionDrawable drawable)
        {
            ClearTransitionDrawable();
            transitionDrawable = drawable;
        }

        /// <summary>
        /// Callbacks are detached from each layer and from the container before disposal so none of
        /// these drawables keeps calling back into this view.
        /// </summary>
        protected void ClearTransitionDrawable()
        {
            if (transitionDrawable != null)
            {
                var numLayers = transitionDrawable.NumberOfLayers;
                for (var i = 0; i < numLayers; i++)
                {
                    transitionDrawable.GetDrawable(i).SetCallback(null);
                }

                transitionDrawable.SetCallback(null);
                transitionDrawable.Dispose();
                transitionDrawable = null;
            }
        }

        /// <summary>
        /// Leaves BaseInitialized false and creates no handler when there is no live activity, so a
        /// view built without one cannot route Glide results.
        /// </summary>
        protected virtual void Initialize()
        {
            BaseInitialized = false;
            var context = GetValidContext();
            if (context == null)
            {
                return;
            }
            var glide = Bumptech.Glide.Glide.Get(context);
            // Keeps the first bitmap pool seen in a shared static, so later views reuse it.
            GlideModule.BitmapPool = GlideModule.BitmapPool ?? glide.BitmapPool;
            mainImageLoadCompleteHandler = new GlideImageRequestComplete(SetMainDrawable, ClearMainDrawable);
            BaseInitialized = true;
        }

        // When a target is replaced, we should clear the target whether or not we've successfully loaded the drawable.
        protected PreloadTarget DisposeTarget(PreloadTarget target)
        {
            // Clears and disposes a target, treating an already disposed one as done; it returns
            // null on every path so callers can reset their field.
            if (target != null)
            {
                try
                {
                    target.Clear();
                    target.Dispose();
                }
                catch(ObjectDisposedException)
                {
                    return null;
                }
            }
            return null;
        }

    }

    /// <summary>
    /// Variant using the blur-and-combine transform, always blurring and passing the inner image
    /// size to that transform; it has no placeholders or thumbnails.
    /// </summary>
    [Register("android.controls.GlideImageViewPortrait")]
    public class GlideImageViewPortrait : GlideImageViewBase<GlideBlurCombineTransformation>
    {
        public GlideImageViewPortrait(Context context, IAttributeSet attrs) : base(context, attrs) {}

        public GlideImageViewPortrait(Context context) : base(context){}

        protected GlideImageViewPortrait(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public GlideImageViewPortrait(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
        
        /// <summary>
        /// Copied onto the blur transform each time transforms are applied, so set these before
        /// assigning ImageUrl.
        /// </summary>
        public int InnerImageWidth { get; set; }
        public int InnerImageHeight { get; set; }

        /// <summary>
        /// Same sizing logic as the main request in GlideImageView, but blur is requested for the
        /// main image and no thumbnail is loaded.
        /// </summary>
        protected override bool SetImage(string url)
        {
            var context = GetValidContext();
            if (context == null)
            {
                return false;
            }
            var requestManager = Bumptech.Glide.Glide.With(context);
            var requestOptions = RequestOptions.PriorityOf(ImagePriority);
            
            SetDiskCachingAndImageFormat(requestOptions);
            ApplyTransforms(requestOptions, true);

            var maxTextureSize = GlideModule.MaxTextureSize.Value;
            IImageProtocalParts protoParts = new ImageProtocolParts(ProtocolUriUtil.ParseCustomProtocolUri(url));
            var heightRatio = 1f;
            if (protoParts.ImageWidth > 0 && protoParts.ImageHeight > 0)
            {
                heightRatio = (float)protoParts.ImageHeight / protoParts.ImageWidth;
            }
            
            int height = (int)(maxTextureSize * heightRatio);
            if (LayoutParameters != null && LayoutParameters.Width > 0 && LayoutParameters.Height > 0)
            {
                if (ShouldAllowRequestOverride)
                {
                    requestOptions = requestOptions.Override(LayoutParameters.Width, LayoutParameters.Height);
                }
                
                var dimFunc = new UrlFixedDimension(LayoutParameters.Width, LayoutParameters.Height, maxTextureSize, height);
                ModifyResizerUrl(protoParts, dimFunc, out url);
            }
            else
            {
                var dimFunc = new UrlClampDimension(maxTextureSize, height);
                ModifyResizerUrl(protoParts, dimFunc, out url);
                if (protoParts.ImageWidth > 0 && protoParts.ImageHeight > 0)
                {
                    requestOptions  = requestOptions.Override(protoParts.ImageWidth, protoParts.ImageHeight);
                }
            }
            var requestBuilderMain = requestManager.Load((Object)url);
            requestBuilderMain = requestBuilderMain.Listener(mainImageLoadCompleteHandler);
            requestBuilderMain = requestBuilderMain.Apply(requestOptions);
            mainTarget = (PreloadTarget)requestBuilderMain.Preload();

            return true;
        }

        /// <summary>
        /// Pushes the inner image size to the blur transform when the scale type needs a blurred
        /// transform, then lets the base apply the transforms.
        /// </summary>
        protected override void ApplyTransforms(RequestOptions requestOptions, bool applyBlur)
        {
            if (ImageViewTransforms<GlideBlurCombineTransformation>.RequiresTransform(GetScaleType(), true))
            {
                imageTransforms.Value.BlurTransform.Value.InnerImageWidth = InnerImageWidth;
                imageTransforms.Value.BlurTransform.Value.InnerImageHeight = InnerImageHeight;
            }
            base.ApplyTransforms(requestOptions, applyBlur);
        }

        /// <summary>
        /// Reads no layout attributes; the class has no attribute-driven settings.
        /// </summary>
        protected override void ApplyAttributes(Context context, IAttributeSet attrs)
        {
        }
    }
}
