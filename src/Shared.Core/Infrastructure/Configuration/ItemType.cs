namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Types of configuration items for .NET.
    /// </summary>
    /// <remarks>
    /// We have a problem around "deleted" items having no type. Adding a type just for this
    /// seems really wasteful so we are overloading here instead.
    /// The "Unknown" type is being used to indicate it is deleted. The "Unknown" type
    /// will never be sent to this C# code by script so it is safe to use it that way. We
    /// should, however, create a style guide around this to allow us to stop doing it if we need
    /// to to allow say UX to program the library to represent things unknown.
    /// </remarks>
    public enum ItemType : byte
    {
        /// <summary>
        /// The unknown item type
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Item is a dictionary of more items
        /// </summary>
        Dictionary,

        /// <summary>
        /// The item is a list of items
        /// </summary>
        List,

        /// <summary>
        /// The item is a string
        /// </summary>
        String,

        /// <summary>
        /// The item is an integer
        /// </summary>
        Int32,

        /// <summary>
        /// The item is a boolean
        /// </summary>
        Bool,
    }
}
