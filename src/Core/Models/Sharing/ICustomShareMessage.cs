/*
 * Pairs a share message string with the format it is written in.
 */
namespace Shared.Core.Models.Sharing
{
    public interface ICustomShareMessage
    {
        string Message { get; }
        CustomShareMessageType Type { get; }
    }
}
