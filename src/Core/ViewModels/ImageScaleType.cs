/*
 * Lists two image scaling modes; CenterCrop comes first, so it is the default.
 */
namespace Shared.Core.ViewModels
{
    public enum ImageScaleType
    {
        CenterCrop,
        FitCenter
    }
}
