namespace Shared.Core.Models 
{
    /// <summary>
    /// Data model representing a content publisher
    /// </summary>
    public interface IPublisher
    {
        /// <summary>
        /// The icon for the publisher
        /// </summary>
        IImage Icon { get; set; }

        /// <summary>
        /// The name of the publisher, i.e. "Shutterstock"
        /// </summary>
        string Name { get; }
    }
}
