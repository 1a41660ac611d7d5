/*
 * Holds nineteen string constants naming log categories. Each constant's value spells its
 * identifier exactly, and because the class is internal, the constants are visible only inside
 * this assembly.
 */
namespace Shared.Core.Infrastructure.Logging 
{
    internal static class LogCategory
    {
        /// <summary>
        /// The values are plain strings, so renaming an identifier leaves its string unchanged, and
        /// the casing, as in SQLite and HttpService, is part of the value.
        /// </summary>
        public const string Caching = "Caching";
        public const string Configuration = "Configuration";
        public const string Marketization = "Marketization";
        public const string Notification = "Notification";
        public const string Performance = "Performance";
        public const string Personalization = "Personalization";
        public const string Query = "Query";
        public const string Downloader = "Downloader";
        public const string Telemetry = "Telemetry";
        public const string Images = "Images";
        public const string HttpService = "HttpService";
        public const string Tasks = "Tasks";
        public const string Network = "Network";
        public const string SQLite = "SQLite";
        public const string Serialization = "Serialization";
        public const string EntityClusterData = "EntityClusterData";
        public const string Settings = "Settings";
        public const string WebView = "WebView";
        public const string Topic = "Topic";
    }
}
