/*
 * Static JSON helpers that share one lazily built Json.NET serializer, which omits null values and
 * logs serialization errors as warnings.
 */
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Shared.Core.Infrastructure.Json
{
    public static class JsonNetSerializer
    {
        /// <summary>
        /// Lazy builds the serializer once, on first use, and every later call reuses it.
        /// </summary>
        private static readonly Lazy<JsonSerializer> Serializer = new Lazy<JsonSerializer>(() => JsonSerializer.Create(new JsonSerializerSettings
        {
            Error = ErrorHandler,
            NullValueHandling = NullValueHandling.Ignore
        }));

        public static TModel DeserializeObject<TModel>(string json)
        {
            // Null or empty JSON returns default(TModel), for example null for a class or 0 for
            // int, without invoking the serializer.
            if (string.IsNullOrEmpty(json))
            {
                return default(TModel);
            }

            TModel model;
            using (var jsonTextReader = new JsonTextReader(new StringReader(json)))
            {
                model = Serializer.Value.Deserialize<TModel>(jsonTextReader);
            }

            return model;
        }

        public static string SerializeObject<T>(T obj)
        {
            var stringWriter = new StringWriter(CultureInfo.InvariantCulture);
            using (var jsonTextWriter = new JsonTextWriter(stringWriter))
            {
                Serializer.Value.Serialize(jsonTextWriter, obj);
                return stringWriter.ToString();
            }
        }

        private static void ErrorHandler(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs errorEventArgs)
        {
            // The handler only logs; it does not set ErrorContext.Handled, so Json.NET still
            // throws the error to the caller.
            Logging.Logger.Instance.LogMessage("Serialization", Logging.LoggingLevel.Warning, string.Format(CultureInfo.InvariantCulture, "Json serializer encountered an error: {0}", errorEventArgs.ErrorContext.Error.Message));
        }
    }
}
