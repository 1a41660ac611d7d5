/*
 * A share message whose text and kind (Text by default) are fixed at construction and exposed
 * read-only.
 */
namespace Shared.Core.Models.Sharing
{
	public class CustomShareMessage : ICustomShareMessage
	{
		readonly string customMessage;
		readonly CustomShareMessageType customMessageType;

		public CustomShareMessage(string message, CustomShareMessageType type = CustomShareMessageType.Text)
		{
			customMessage = message;
			customMessageType = type;
		}

		public string Message { get { return customMessage; } }
		public CustomShareMessageType Type { get { return customMessageType; } }
	}
}
