/*
 * Adds a per-request timeout to an HttpClient handler chain. A request may carry its own timeout
 * in its Properties, set through SetTimeout; otherwise DefaultTimeout applies. SendAsync links a
 * cancellation source to the caller's token and cancels it after the timeout. It turns a
 * cancellation the caller did not request into a TimeoutException, so callers can tell a timeout
 * from their own cancellation.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelrevel.WebServiceLayer
{
  /// Based on https://forums.xamarin.com/discussion/81620/httpclient-timeout-in-xamarin-android
    public class TimeoutHandler : DelegatingHandler
    {
        /// <summary>
        /// Used when a request carries no timeout of its own.
        /// </summary>
        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(100);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (var cts = GetCancellationTokenSource(request, cancellationToken))
            {
                try
                {
                    // With no source, which happens for an infinite timeout, the caller's token is
                    // passed on unchanged.
                    return await base.SendAsync(request, cts?.Token ?? cancellationToken);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    // The filter lets the caller's own cancellation propagate; any other
                    // cancellation is reported as a timeout.
                    throw new TimeoutException();
                }
            }
        }

        private CancellationTokenSource GetCancellationTokenSource(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            TimeSpan timeout = DefaultTimeout;

            // A null stored by SetTimeout reads back as no timeout, so the default applies.
            TimeSpan? unwrappedTimeout = request.GetTimeout();
            if (unwrappedTimeout != null)
            {
                timeout = unwrappedTimeout.GetValueOrDefault();
            }

            // For example, SetTimeout(Timeout.InfiniteTimeSpan) makes the request wait for as long
            // as the caller's token allows.
            if (timeout == Timeout.InfiniteTimeSpan)
            {
                // No need to create a CTS if there's no timeout
                return null;
            }

            // Linked so that either the caller's cancellation or the timer cancels the request;
            // the using block in SendAsync disposes it.
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            cts.CancelAfter(timeout);
            return cts;
        }
    }

    // static class to make it easier to set the timeout on requests (similar to setting request headers, etc.)
    public static class HttpRequestExtensions
    {
        private static string TimeoutPropertyKey = "RequestTimeout";

        public static void SetTimeout(this HttpRequestMessage request, TimeSpan? timeout)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Stores the value under a fixed key, overwriting any earlier timeout; null is stored
            // too.
            request.Properties[TimeoutPropertyKey] = timeout;
        }

        public static TimeSpan? GetTimeout(this HttpRequestMessage request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            object value;
            // Any value that is not a TimeSpan, including null, counts as unset.
            if (request.Properties.TryGetValue(TimeoutPropertyKey, out value) && value is TimeSpan)
            {
                TimeSpan timeout = (TimeSpan)value;
                return timeout;
            }

            return null;
        }
    }
}
