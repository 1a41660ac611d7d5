/*
 * Exceptions that carry a platform error code. The code becomes the message, is stored on the
 * exception and is merged into HResult with a fixed high-bit mask. PlatformHttpException adds the
 * request URL and the HTTP status to that.
 */
using System;
using System.Globalization;
using System.Net;

namespace Shared.Core.Infrastructure.Exceptions
{
    [Serializable()]
    public class PlatformException : Exception
    {
        private const int ApplicationHResultBit = unchecked((int)0xA0000000);

        public PlatformException() { }

        public PlatformException(PlatformExceptionCode exceptionCode) : base(string.Format(CultureInfo.InvariantCulture, "{0}", exceptionCode))
        {
            ExceptionCode = exceptionCode;
            // The mask is OR-ed with the numeric code, so a code with value 5 yields an HResult of
            // 0xA0000005.
            HResult = ApplicationHResultBit | (int)exceptionCode;
        }

        public PlatformException(PlatformExceptionCode exceptionCode, Exception innerException) : base(string.Format(CultureInfo.InvariantCulture, "{0}", exceptionCode), innerException)
        {
            ExceptionCode = exceptionCode;
            HResult = ApplicationHResultBit | (int)exceptionCode;
        }

        /// <summary>
        /// This overload puts the numeric value of the code in the message, where the others use
        /// the enum name, and it is the only one that sets InnerExceptionCode.
        /// </summary>
        public PlatformException(PlatformExceptionCode exceptionCode, PlatformExceptionCode innerExceptionCode, Exception innerException) :
            base(string.Format(CultureInfo.InvariantCulture, "{0}", (int)exceptionCode), innerException)
        {
            ExceptionCode = exceptionCode;
            InnerExceptionCode = innerExceptionCode;
            HResult = ApplicationHResultBit | (int)exceptionCode;
        }

        public PlatformExceptionCode ExceptionCode { get; private set; }

        /// <summary>
        /// This stays at the enum's default unless the three-argument constructor was used.
        /// </summary>
        public PlatformExceptionCode InnerExceptionCode { get; private set; }
    }

    [Serializable()]
    public class PlatformHttpException : PlatformException
    {
        public PlatformHttpException() { }

        /// <summary>
        /// The status code and URL are stored alongside the code, while HResult and the message
        /// come from the base constructor.
        /// </summary>
        public PlatformHttpException(PlatformExceptionCode exceptionCode, string url, HttpStatusCode statusCode, Exception innerException) :
            base(exceptionCode, innerException)
        {
            Url = url;
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }

        public string Url { get; private set; }
    }
}
