using System.Threading.Tasks;

namespace Shared.Android.Controls
{
    /// <summary>
    /// This is a pre-render preparation step that a control may implement to fetch
    /// any data it might need to complete before initial render.
    /// </summary>
    public interface IPrepareableControl
    {
        /// <summary>
        /// A failed preparation surfaces as a faulted Task when it is awaited.
        /// </summary>
        Task Prepare();
    }
}
