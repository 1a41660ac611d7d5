/*
 * Forwards Glide request outcomes to two caller-supplied callbacks. On success it passes the
 * loaded drawable plus a flag saying whether a transition animation suits it; on failure it passes
 * the target. After each callback the base listener runs, and its return value goes back to Glide.
 */
using Android.Graphics.Drawables;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request.Target;

namespace Shared.Android.Controls.Glide
{
    public class GlideImageRequestComplete : GlideRequestListener
    {
        private SetDrawableDelegate setDrawable;
        private ClearDrawableDelegate onError;

        public GlideImageRequestComplete(SetDrawableDelegate setDrawable, ClearDrawableDelegate onError)
        {
            this.setDrawable = setDrawable;
            this.onError = onError;
        }

        public delegate void ClearDrawableDelegate(ITarget target);

        public delegate void SetDrawableDelegate(ITarget target, Drawable drawable, bool transitionAllowed);

        /// <summary>
        /// Either delegate may be null; the null-conditional call then skips it.
        /// </summary>
        public override bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource)
        {
            onError?.Invoke(target);
            return base.OnLoadFailed(e, model, target, isFirstResource);
        }

        public override bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, DataSource dataSource, bool isFirstResource)
        {
            var drawable = (Drawable)resource;
            // Images from the memory cache arrive immediately, so callers are told not to animate
            // them; disk, remote and other sources allow a transition.
            var transitionAllowed = dataSource != DataSource.MemoryCache;
            setDrawable?.Invoke(target, drawable, transitionAllowed);
            return base.OnResourceReady(resource, model, target, dataSource, isFirstResource);
        }
    }
}
