/*
 * Lists share message formats: plain text, HTML or RTF, with Text as the default.
 */
namespace Shared.Core.Models.Sharing
{
    public enum CustomShareMessageType
    {
        Text,
        Html,
        Rtf
    }
}
