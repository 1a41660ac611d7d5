using Android.Content;
using Android.Graphics;
using Android.Util;

namespace Shared.Android.Infrastructure.Utilities
{
    public class ResourceUtilities
    {
        /// <summary>
        /// Resolves a string for the passed attribute id.
        /// </summary>
        /// <param name="context">Used to get the theme with the resolved id</param>
        /// <param name="id">Id to resolve in the context</param>
        /// <param name="defaultValue">What should be returned if the id could not be found</param>
        /// <returns></returns>
        public static string GetStringFromAttributeId(Context context, int id, string defaultValue)
        {
            string value = defaultValue;
            var outValue = new TypedValue();
            // Passing true follows references to the final value.
            if (context.Theme.ResolveAttribute(id, outValue, true))
            {
                // The attribute must resolve to a string, since TypedValue.String is null for
                // other types.
                value = outValue.String.ToString();
            }
            
            return value;
        }

        /// <summary>
        /// Resolves a color for the passed attribute id.
        /// </summary>
        /// <param name="context">Used to get the theme with the resolved id</param>
        /// <param name="id">Id to resolve in the context</param>
        /// <param name="defaultValue">What should be returned if the id could not be found</param>
        /// <returns></returns>
        public static Color GetColorFromAttributeId(Context context, int id, Color defaultValue)
        {
            Color color = defaultValue;

            var outValue = new TypedValue();
            if (context.Theme.ResolveAttribute(id, outValue, true))
            {
                // Data is read as a packed ARGB int, which is only meaningful for color-typed
                // attributes.
                color = new Color(outValue.Data);
            }

            return color;
        }

        /// <summary>
        /// Resolves a dimension for the passed attribute id.
        /// </summary>
        /// <param name="context">Used to get the theme with the resolved id</param>
        /// <param name="id">Id to resolve in the context</param>
        /// <param name="defaultValue">What should be returned if the id could not be found</param>
        /// <param name="isDp">If it is dp and needs to be converted to px before usage</param>
        /// <returns></returns>
        public static double GetDimensionFromAttributeId(Context context, int id, double defaultValue, ref bool isDp)
        {
            double pxValue = defaultValue;
            var outValue = new TypedValue();
            if (context.Theme.ResolveAttribute(id, outValue, true))
            {
                // The result is converted to a whole number of pixels using the current display
                // metrics.
                pxValue = TypedValue.ComplexToDimensionPixelSize(outValue.Data, context.Resources.DisplayMetrics);
                isDp = false;
            }

            return pxValue;
        }

        /// <summary>
        /// Resolves a resource id from a attribute id
        /// </summary>
        /// <param name="context">Used to get the theme with the resolved id</param>
        /// <param name="id">Id to resolve in the context</param>
        /// <param name="resourceId">Id of the resource</param>
        /// <returns></returns>
        public static bool GetResourceIdFromAttributeId(Context context, int id, out int resourceId)
        {
            var outValue = new TypedValue();
            if (context.Theme.ResolveAttribute(id, outValue, true))
            {
                resourceId = outValue.ResourceId;
                return true;
            }
            // int.MinValue marks failure. A resolved attribute holding an inline value can still
            // yield ResourceId 0.
            resourceId = int.MinValue;
            return false;
        }
    }
}
