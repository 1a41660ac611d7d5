namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    /// Provides an Enum indicating the priority of a Download operation
    ///
    /// Alerts: These are transient and quick to expire. Think of an FYI that something happened (like new media).
    /// Live Updates: These tell you that new content is available, but in our case not necessarily vital. Think of new content (news story,) or a sports update whose underlying data source changed.
    /// Background: This is background information that supports the screen experience, but not necessarily urgent.
    ///   Priorities are given numeric values for easy comparisons and extension values (low, medium, high, etc).
    ///   If necessary, we can use the available range for tiering operation priorities (0 (high) to 30 (low)).
    ///   All values that are not within the defined range are neutralized to the default priority.
    /// </summary>
    public enum DownloadPriority
    {
        /// <summary>
        /// A lower number means a higher priority, so High (10) sorts before Low (30). Gaps of ten
        /// leave room for more tiers, such as 15 between High and Medium.
        /// </summary>
        High = 10,
        Medium = 20,
        Low = 30
    }
}
