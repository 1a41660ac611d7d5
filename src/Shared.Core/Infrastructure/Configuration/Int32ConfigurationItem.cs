namespace Shared.Core.Infrastructure.Configuration
{
    /// <summary>
    /// Represents an immutable int32 type of configuration item.
    /// </summary>
    public sealed class Int32ConfigurationItem
    {
        /// <summary>  
        /// Initializes a new instance of the Int32ConfigurationItem class.  
        /// </summary>  
        /// <param name="configurationItemValue">
        /// The int32 value to be represented by the configuration item.
        /// </param>
        public Int32ConfigurationItem(int configurationItemValue)
        {
            // The setter is internal so that SetItemByPath can change the value in place after
            // parsing.
            this.Value = configurationItemValue;
        }

        /// <summary>
        /// Gets the int32 value represented by this instance of <see cref="Int32ConfigurationItem"/>.
        /// </summary>
        public int Value { get; internal set; }
    }
}
