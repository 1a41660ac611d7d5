using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views.Content
{
    /// <summary>
    /// Given an content card view model, this selector will return a template Id to be used
    /// to load the appropriate template for the type.
    /// </summary>
    public interface IContentCardTemplateSelector
    {
        /// <summary>
        /// The returned int serves as the RecyclerView view type and must stay stable for a given
        /// template.
        /// </summary>
        int GetItemViewType(IContentCardViewModel forItemObject);
    }
}
