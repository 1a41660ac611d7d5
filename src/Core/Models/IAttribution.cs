namespace Shared.Core.Models 
{
    /// <summary>
    /// Data model representing a user (by name) and/or publisher
    /// </summary>
    public interface IAttribution
    {
        /// <summary>
        /// The name of the user who published this content
        /// </summary>
        string Author { get; }

        /// <summary>
        /// A string that contains all the parts of the attribution, including the name of the author, the publisher, and optionally links, etc.
        /// </summary>
        string FullAttribution { get; }
        
        /// <summary>
        /// The publisher (i.e. Shutterstock, etc...), can be null
        /// </summary>
        IPublisher Publisher { get; }
    }
}
