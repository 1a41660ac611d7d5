namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    /// Enum for the sources from which input data can be obtained.
    /// </summary>
    public enum InputSource
    {
        /// <summary>
        /// Network is 0, so an unset value reads as Network.
        /// </summary>
        Network = 0,
        Cache = 1,
        Local = 2
    }
}
