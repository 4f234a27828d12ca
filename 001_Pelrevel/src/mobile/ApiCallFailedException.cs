using System;
using System.Net.Http;

namespace pelrevel.mobile
{
    /// <summary>
    /// Thrown when a call to the self-care server fails. HttpMessage holds the server's response,
    /// whose status code and body (a result code such as "478") tell the callers what went wrong.
    /// </summary>
    public class ApiCallFailedException : Exception
    {
        public HttpResponseMessage HttpMessage { get; }

        public ApiCallFailedException(string message, HttpResponseMessage httpMessage) : base(message)
        {
            HttpMessage = httpMessage;
        }

        /// <summary>
        /// A wrapped ApiCallFailedException passes its response on, so callers of the wrapper can
        /// still read the status.
        /// </summary>
        public ApiCallFailedException(string message, Exception inner) : base(message, inner)
        {
            HttpMessage = (inner as ApiCallFailedException)?.HttpMessage;
        }
    }
}
