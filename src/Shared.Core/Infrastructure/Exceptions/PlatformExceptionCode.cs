using System;

namespace Shared.Core.Infrastructure.Exceptions
{
    /// <summary>
    /// Enum of all the exception codes raised by the App Platform.
    /// Codes are between 100 and 999.
    /// Exceptions codes preceeded with zero are expected to correlate with the HTTP status code of that error.
    /// Exception codes are not expected to be serialized.  If the codes change, any systems that use (i.e. Azure analytics) will map will not work.
    /// </summary>
    public enum PlatformExceptionCode
    {
        /// <summary>
        /// Default value
        /// </summary>
        None = 0,

        #region 99xx: Platform.Action

        /// <summary>
        /// Indicates no network connection is available.
        /// </summary>
        NoNetwork = 99,

        /// <summary>
        /// Indicates UWP platform/transport layer timeout exception was encountered.
        /// </summary>
        NetworkTimeout = 101,

        /// <summary>
        /// Indicates we failed to download data from network and did not have a cached copy to fallback on.
        /// </summary>
        NetworkFailureWithNoCachedData = 102,

        /// <summary>
        /// Indicates the network request returned an unsuccessful HTTP status code.
        /// </summary>
        NetworkFailureBadHttpStatusCode = 103,

        /// <summary>
        /// Indicates the network request returned HTTP status code 403.
        /// </summary>
        NetworkFailure403HttpStatusCode = 104,

        /// <summary>
        /// Indicates that the App Data failed to be deserialized.
        /// </summary>
        AppDataTranformFailed = 105,

        /// <summary>
        /// Indicates that the URI used was not recognized as valid for the HttpClient.
        /// </summary>
        InvalidUriException = 109,

        /// <summary>
        /// Indicates invalid Cache Id.
        /// </summary>
        InvalidCacheId = 110,

        /// <summary>
        /// Indicates that the HTTP layer max retries has been exceeded.
        /// </summary>
        NetworkFailureExceededMaxRetries = 111,

        /// <summary>
        /// Please note that this is a platform exception, so technically always a transient failure.
        /// Indicates exception when trying to get network response
        /// that was not handled by existing code.
        /// This does not account for generic exception cases
        /// where neither cache nor network response is available,
        /// the caller is expected to get an exception of all cases in this
        /// case. You can attempt to get information about this exception through
        /// an inner exception.
        /// </summary>
        NetworkFailureGetNetworkResponsePlatformException = 112,

        /// <summary>
        /// Handles the generic exception that's thrown by caller.
        /// Please note that this is a platform exception, so technically always a transient failure.
        /// Indicates network failure where neither cache nor network response is available.
        /// This may be because network failed and cache wasn't there and the operation was not elective.
        /// This may also be because the cache wasn't there and network response was requested.
        /// In either case, the client is expected to get a list of exceptions
        /// and can attempt to figure out the inner exceptions based on appropiate implementation
        /// details (api, spec, cache, etc).
        /// </summary>
        NetworkFailureGetNetworkResponseGenericException = 113,

        #endregion 99xx: Platform.Action

        #region 2xx: Fatal Data: A data format change requiring a new release

        /// <summary>
        /// Indicates an error reading the configuration from the file.
        /// </summary>
        /// <remarks>
        /// We often talk about "Invalid XML configuration file". While this could mean XML parse, normally we mean
        /// a valid Script file that has invalid or missing sematic meaning.
        /// </remarks>
        InvalidConfigurationFile = 200,

        /// <summary>
        /// Indicates an attempt to use uninitialzed configuration manager.
        /// </summary>
        /// <remarks>
        /// Configuration manager can throw exceptions intially in trying to XmlParse the configuration file.
        /// Some AppTypes, (like KindleCrm), however, does not throw this exception in the scenario given above.
        /// </remarks>
        ConfigurationNotLoaded = 201,

        #endregion 2xx: Fatal Data: A data format change requiring a new release

        #region 3xx: Fatal AppData: A DataServices change requiring a new release

        /// <summary>
        ///            This extend 500 exception, but isnt transient, so keeping it here.
        /// </summary>
        ToastNotificationNotRegistered = 204,

        #endregion 3xx: Fatal AppData: A DataServices change requiring a new release
    }
}
