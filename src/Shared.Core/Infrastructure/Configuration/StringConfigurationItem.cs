namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Represents an immutable string type of configuration item.
    /// </summary>
    public sealed class StringConfigurationItem
    {
        /// <summary>  
        /// Initializes a new instance of the StringConfigurationItem class.  
        /// </summary>  
        /// <param name="configurationItemValue">
        /// The string value to be represented by the configuration item.
        /// </param>
        public StringConfigurationItem(string configurationItemValue)
        {
            // Null is accepted here, though SetItemByPath refuses to set a null value later. The
            // setter is internal for in-place updates.
            this.Value = configurationItemValue;
        }

        /// <summary>
        /// Gets the string value represented by this instance of <see cref="StringConfigurationItem"/>.
        /// </summary>
        public string Value { get; internal set; }
    }
}
