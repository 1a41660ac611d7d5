/*
 * Base Glide request listener that builds diagnostic text for failures. It also does so for
 * successful loads when GlideLogger enables it, adding bitmap details for bitmap drawables. Both
 * methods return true, which Glide takes to mean the listener handled the event, so the target's
 * own callback is not invoked and subclasses must apply images themselves.
 */
using Bumptech.Glide.Request.Target;
using System;
using System.Text;
using Bumptech.Glide.Request;
using Bumptech.Glide.Load.Engine;
using Android.Graphics.Drawables;
using Bumptech.Glide.Load;

namespace Shared.Android.Controls.Glide
{
    public class GlideRequestListener: Java.Lang.Object, IRequestListener
    {
        public virtual bool OnLoadFailed(GlideException e, Java.Lang.Object model, ITarget target, bool isFirstResource)
        {
            StringBuilder sb = new StringBuilder("OnLoadFailed ");
            sb.AppendLine($"{model}  ");
            sb.AppendLine(e.Message);
            sb.AppendLine(e.ToString());
            return true;
        }

        public virtual bool OnResourceReady(Java.Lang.Object resource, Java.Lang.Object model, ITarget target, DataSource dataSource, bool isFirstResource)
        {
            // The text is assembled only when the flag is on, keeping the success path cheap
            // otherwise.
            if (GlideLogger.IsOnResourceReadyLoggingEnabled)
            {
                StringBuilder sb = new StringBuilder("OnResourceReady ");
                sb.Append($"{model}  ");
                sb.Append($"{dataSource}");
                if (resource is BitmapDrawable bitmapDrawable)
                {
                    sb.Append($" {BitmapHelpers.GetBitmapString(bitmapDrawable.Bitmap)}");
                }
            }
            return true;
        }
    }
}
