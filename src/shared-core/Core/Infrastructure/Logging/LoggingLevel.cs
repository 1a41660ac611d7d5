/*
 * Orders log levels from Verbose, the default, up to Critical.
 */
namespace Shared.Core.Infrastructure.Logging 
{
    public enum LoggingLevel
    {
        Verbose,
        Information,
        Warning,
        Error,
        Critical
    }
}
