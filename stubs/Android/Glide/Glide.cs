// Stand-in for the Glide binding (Bumptech.*): images are not fetched or decoded; Glide records each image request
// (the model, usually a URL, and its options) in Requests. Glide starts at the first Get, applying the app's
// AppGlideModule (the one concrete subclass loaded, as Glide's generated code finds it); its bitmap pool is the one the
// module sets, else one that makes fresh bitmaps.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;

namespace Bumptech.Glide
{
    public enum Priority
    {
        Immediate,
        High,
        Normal,
        Low
    }

    public class Glide : Java.Lang.Object
    {
        private static readonly object InstanceLock = new object();
        private static Glide instance;

        private Glide(IBitmapPool bitmapPool)
        {
            BitmapPool = bitmapPool;
        }

        /// <summary>The image requests made (Preload), oldest first.</summary>
        public static ConcurrentQueue<RequestBuilder> Requests { get; } = new ConcurrentQueue<RequestBuilder>();

        public IBitmapPool BitmapPool { get; }

        public int MemoryClearedCount { get; private set; }

        public static Glide Get(Context context)
        {
            lock (InstanceLock)
            {
                if (instance == null)
                {
                    var builder = new GlideBuilder();
                    var moduleType = AppDomain.CurrentDomain.GetAssemblies()
                        .SelectMany(LoadableTypes)
                        .FirstOrDefault(type => type.IsSubclassOf(typeof(Module.AppGlideModule)) && !type.IsAbstract);
                    ((Module.AppGlideModule)moduleType?.GetConstructor(Type.EmptyTypes)?.Invoke(null))?.ApplyOptions(context, builder);
                    instance = new Glide(builder.BitmapPool ?? new BitmapPoolAdapter());
                }

                return instance;
            }
        }

        /// <summary>
        /// Gives a new RequestManager on each call and ignores the context, unlike Glide, which
        /// ties the manager it returns to the context's lifecycle.
        /// </summary>
        public static RequestManager With(Context context) => new RequestManager();

        private static Type[] LoadableTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null).ToArray();
            }
        }

        /// <summary>
        /// Clears only the bitmap pool, counts the call and makes no main-thread check, unlike
        /// Glide, which asserts the main thread and also clears its memory cache and array pool.
        /// </summary>
        public void ClearMemory()
        {
            BitmapPool.ClearMemory();
            MemoryClearedCount++;
        }
    }

    public class GlideBuilder : Java.Lang.Object
    {
        internal IBitmapPool BitmapPool { get; private set; }

        public GlideBuilder SetBitmapPool(IBitmapPool bitmapPool)
        {
            BitmapPool = bitmapPool;
            return this;
        }
    }

    public class RequestManager : Java.Lang.Object
    {
        public RequestBuilder Load(Java.Lang.Object model) => new RequestBuilder(model);
    }

    public class RequestBuilder : Java.Lang.Object
    {
        internal RequestBuilder(Java.Lang.Object model)
        {
            Model = model;
        }

        /// <summary>What to load: the image URL.</summary>
        public Java.Lang.Object Model { get; }

        public RequestOptions Options { get; private set; }

        public IRequestListener RequestListener { get; private set; }

        public RequestBuilder Listener(IRequestListener requestListener)
        {
            RequestListener = requestListener;
            return this;
        }

        /// <summary>
        /// Replaces any options applied before, unlike Glide, which merges the given options into
        /// those already set.
        /// </summary>
        public RequestBuilder Apply(RequestOptions requestOptions)
        {
            Options = requestOptions;
            return this;
        }

        /// <summary>Records the request; nothing is fetched, so its listener is not called.</summary>
        public ITarget Preload()
        {
            Glide.Requests.Enqueue(this);
            return new PreloadTarget(this);
        }

        public override string ToString() => Model?.ToString();
    }
}

namespace Bumptech.Glide.Module
{
    /// <summary>The app's Glide configuration; Glide calls ApplyOptions once, before it first starts.</summary>
    public abstract class AppGlideModule : Java.Lang.Object
    {
        public virtual void ApplyOptions(Context context, GlideBuilder builder)
        {
        }
    }
}

namespace Bumptech.Glide.Load
{
    public enum DataSource
    {
        Local,
        Remote,
        DataDiskCache,
        ResourceDiskCache,
        MemoryCache
    }

    public enum DecodeFormat
    {
        PreferArgb8888,
        PreferArgb8888DisallowHardware,
        PreferRgb565
    }

    public interface ITransformation : Android.Runtime.IJavaObject
    {
        Engine.IResource Transform(Context context, Engine.IResource resource, int outWidth, int outHeight);

        void UpdateDiskCacheKey(Java.Security.MessageDigest messageDigest);
    }
}

namespace Bumptech.Glide.Load.Engine
{
    public enum DiskCacheStrategy
    {
        All,
        None,
        Data,
        Resource,
        Automatic
    }

    public interface IResource : Android.Runtime.IJavaObject
    {
        Java.Lang.Object Get();
    }

    public class GlideException : Exception
    {
        public GlideException(string message) : base(message)
        {
        }
    }
}

namespace Bumptech.Glide.Load.Engine.BitmapRecycle
{
    public interface IBitmapPool : Android.Runtime.IJavaObject
    {
        int MaxSize { get; }

        void SetSizeMultiplier(float sizeMultiplier);

        void Put(Bitmap bitmap);

        Bitmap Get(int width, int height, Bitmap.Config config);

        Bitmap GetDirty(int width, int height, Bitmap.Config config);

        void ClearMemory();

        void TrimMemory(int level);
    }

    /// <summary>A pool that keeps nothing: it makes a fresh bitmap each time and recycles what it is given.</summary>
    public class BitmapPoolAdapter : Java.Lang.Object, IBitmapPool
    {
        public int MaxSize => 0;

        public void SetSizeMultiplier(float sizeMultiplier)
        {
        }

        public void Put(Bitmap bitmap) => bitmap.Recycle();

        public Bitmap Get(int width, int height, Bitmap.Config config) => Bitmap.CreateBitmap(width, height, config);

        public Bitmap GetDirty(int width, int height, Bitmap.Config config) => Get(width, height, config);

        public void ClearMemory()
        {
        }

        public void TrimMemory(int level)
        {
        }
    }
}

namespace Bumptech.Glide.Load.Resource.Bitmap
{
    public class BitmapResource : Java.Lang.Object, Engine.IResource
    {
        private readonly Android.Graphics.Bitmap bitmap;

        private BitmapResource(Android.Graphics.Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>
        /// Ignores the pool, unlike Glide, whose resource gives its bitmap back to that pool when
        /// it is recycled; a null bitmap gives null, as in Glide.
        /// </summary>
        public static BitmapResource Obtain(Android.Graphics.Bitmap bitmap, IBitmapPool pool)
        {
            return bitmap == null ? null : new BitmapResource(bitmap);
        }

        public Java.Lang.Object Get() => bitmap;
    }
}

namespace Bumptech.Glide.Request
{
    public interface IRequestListener : Android.Runtime.IJavaObject
    {
        bool OnLoadFailed(Load.Engine.GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource);

        bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, DataSource dataSource, bool isFirstResource);
    }

    public class RequestOptions : Java.Lang.Object
    {
        public Priority Priority { get; private set; }

        public (int Width, int Height)? OverrideSize { get; private set; }

        public Load.Engine.DiskCacheStrategy DiskCacheStrategy { get; private set; } = Load.Engine.DiskCacheStrategy.Automatic;

        public bool IsSkipMemoryCache { get; private set; }

        public DecodeFormat DecodeFormat { get; private set; }

        public Load.ITransformation[] Transformations { get; private set; } = Array.Empty<Load.ITransformation>();

        public static RequestOptions PriorityOf(Priority priority) => new RequestOptions { Priority = priority };

        public RequestOptions Override(int width, int height)
        {
            OverrideSize = (width, height);
            return this;
        }

        public RequestOptions InvokeDiskCacheStrategy(Load.Engine.DiskCacheStrategy strategy)
        {
            DiskCacheStrategy = strategy;
            return this;
        }

        public RequestOptions SkipMemoryCache(bool skip)
        {
            IsSkipMemoryCache = skip;
            return this;
        }

        public RequestOptions Format(DecodeFormat format)
        {
            DecodeFormat = format;
            return this;
        }

        public RequestOptions Transform(params Load.ITransformation[] transformations)
        {
            Transformations = transformations;
            return this;
        }
    }
}

namespace Bumptech.Glide.Request.Target
{
    public interface ITarget : Android.Runtime.IJavaObject
    {
    }

    public class PreloadTarget : Java.Lang.Object, ITarget
    {
        internal PreloadTarget(RequestBuilder request)
        {
            Request = request;
        }

        public RequestBuilder Request { get; private set; }

        public bool IsCleared => Request == null;

        public void Clear() => Request = null;
    }
}

namespace Bumptech.Glide.Util
{
    public static class Util
    {
        /// <summary>Both positive, or Target.SIZE_ORIGINAL (int.MinValue).</summary>
        public static bool IsValidDimensions(int width, int height)
        {
            return (width > 0 || width == int.MinValue) && (height > 0 || height == int.MinValue);
        }
    }
}
