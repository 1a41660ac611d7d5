namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Interface allows for custom URL dimension changers to hook into the URL rebuildling process.
    /// </summary>
    internal interface IUrlDimensionChanger
    {
        /// <summary>
        /// Each axis is adjusted on its own, so neither call sees the other dimension.
        /// </summary>
        int AdjustWidth(int dimension);

        int AdjustHeight(int dimension);
    }
}
