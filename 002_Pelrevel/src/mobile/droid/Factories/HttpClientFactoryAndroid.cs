/*
 * Builds the HttpClient for shared web code, putting an Android native handler behind the caller's
 * timeout handler. On devices below API 21, HTTPS connections get a socket factory that turns on
 * every TLS protocol the socket supports. When SslPinningEnabled is set, host checks go through
 * BypassHostnameVerifier, which runs Android's default hostname check and then hands the server's
 * public key to SslUtilities.ApplySslPinning. The verifier is chosen once, when the type loads.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Java.Net;
using Javax.Net.Ssl;
using Android.App;
using Pelrevel.WebServiceLayer;
using pelrevel.mobile.Web;
using Android.Runtime;
using Android.OS;
using pelrevel.mobile.droid;
using Java.Lang;
using Java.Security;

[assembly: Xamarin.Forms.Dependency(typeof(pelrevel.mobile.droid.Factories.HttpClientFactoryAndroid))]
namespace pelrevel.mobile.droid.Factories
{
    /// <summary>
    /// Keeps every member from being stripped by the Xamarin linker, since DependencyService
    /// creates the class through reflection.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class HttpClientFactoryAndroid : IHttpClientFactory
    {
        public HttpClientFactoryAndroid()
        {

        }

        /// <summary>
        /// Each call makes a new native handler and sets it as the inner handler of the given
        /// timeout handler, so requests pass through the timeout handler first. Passing the same
        /// timeout handler twice replaces its inner handler.
        /// </summary>
        public HttpClient CreateHttpClient(TimeoutHandler timeoutHandler)
        {
            AndroidCustomClientHandler customHandler = new AndroidCustomClientHandler();
            timeoutHandler.InnerHandler = customHandler;
            // Responses bigger than 5,000,000 bytes exceed the buffer limit.
            var http = new HttpClient(timeoutHandler)
            {
                MaxResponseContentBufferSize = 5000000
            };
            return http;
        }

        /// <summary>
        /// Extends the Xamarin Android handler to change how each HttpURLConnection is set up
        /// before the request goes out.
        /// </summary>
        private class AndroidCustomClientHandler : Xamarin.Android.Net.AndroidClientHandler
        {
            private CustomTlsSSLSocketFactory _customTlsSSLSocketFactory = new CustomTlsSSLSocketFactory();
            protected override System.Threading.Tasks.Task SetupRequest(HttpRequestMessage request, HttpURLConnection conn)
            {
                // Only HTTPS connections on API levels below 21 get the custom factory; newer
                // devices use the default one.
                if (conn is HttpsURLConnection && (int)Build.VERSION.SdkInt < 21)
                {
                    // For android < 21 we set a custom SSL factory
                    ((HttpsURLConnection)conn).SSLSocketFactory = _customTlsSSLSocketFactory;
                }
                return base.SetupRequest(request, conn);
            }

            /// <summary>
            /// Returns the shared pinning verifier, or null when pinning is off.
            /// </summary>
            protected override IHostnameVerifier GetSSLHostnameVerifier(HttpsURLConnection connection)
                => bypassHostnameVerifier;
        }

        /// <summary>
        /// Wraps the default SSL socket factory. Every CreateSocket overload asks the wrapped
        /// factory for the socket and then enables all the protocols that socket supports before
        /// returning it.
        /// </summary>
        private class CustomTlsSSLSocketFactory : SSLSocketFactory
        {
            /// <summary>
            /// Every overload delegates to this default factory.
            /// </summary>
            private readonly SSLSocketFactory factory = (SSLSocketFactory)SSLSocketFactory.Default;

            public override string[] GetDefaultCipherSuites() => factory.GetDefaultCipherSuites();
            public override string[] GetSupportedCipherSuites() => factory.GetSupportedCipherSuites();
            public override Java.Net.Socket CreateSocket(InetAddress address, int port, InetAddress localAddress, int localPort)
            {
                var result = (SSLSocket)factory.CreateSocket(address, port, localAddress, localPort);
                // The enabled protocols are widened to the full supported set, so protocols that
                // are supported but off by default can be used on older devices.
                result.SetEnabledProtocols(result.GetSupportedProtocols());
                return result;
            }
            public override Java.Net.Socket CreateSocket(InetAddress host, int port)
            {
                var result = (SSLSocket)factory.CreateSocket(host, port);
                result.SetEnabledProtocols(result.GetSupportedProtocols());
                return result;
            }
            public override Java.Net.Socket CreateSocket(string host, int port, InetAddress localHost, int localPort)
            {
                var result = (SSLSocket)factory.CreateSocket(host, port, localHost, localPort);
                result.SetEnabledProtocols(result.GetSupportedProtocols());
                return result;
            }
            public override Java.Net.Socket CreateSocket(string host, int port)
            {
                var result = (SSLSocket)factory.CreateSocket(host, port);
                result.SetEnabledProtocols(result.GetSupportedProtocols());
                return result;
            }
            public override Java.Net.Socket CreateSocket(Java.Net.Socket s, string host, int port, bool autoClose)
            {
                var result = (SSLSocket)factory.CreateSocket(s, host, port, autoClose);
                result.SetEnabledProtocols(result.GetSupportedProtocols());
                return result;
            }
            protected override void Dispose(bool disposing)
            {
                factory.Dispose();
                base.Dispose(disposing);
            }
            public override Java.Net.Socket CreateSocket()
            {
                var result = (SSLSocket)factory.CreateSocket();
                result.SetEnabledProtocols(result.GetSupportedProtocols());
                return result;
            }
        }

        /// <summary>
        /// Read once at type load, so changing SslPinningEnabled later has no effect on this value.
        /// </summary>
        private static readonly BypassHostnameVerifier bypassHostnameVerifier =
            Pelrevel.WebServiceLayer.SslUtilities.SslPinningEnabled ? new BypassHostnameVerifier() : null;

        /// <summary>
        /// BypassHostnameVerifierfor the purpose of applying ssl pinning for android.
        /// if SslPinningEnabled, then HttpClient here would not failed because of cert issue
        /// ApplySslPinning will then check the cert fingerprint to see if it matches the configured value
        /// </summary>
        internal class BypassHostnameVerifier : Java.Lang.Object, IHostnameVerifier
        {
            /// <summary>
            /// Both checks must pass: a hostname mismatch returns false before the pinning check
            /// runs.
            /// </summary>
            public bool Verify(string hostname, ISSLSession session)
            {
                // always use default Android HostnameVerifier first: verifies hostname with cert's cn
                //unless using wildcard urls such as "blah.repl.it" returns false.. 
                var verifier = HttpsURLConnection.DefaultHostnameVerifier;
                if (!(verifier.Verify(hostname, session))) return false;

                // Get the SSL certificate chain from the session
                Javax.Security.Cert.X509Certificate[] certs = session.GetPeerCertificateChain();

                // get the public key and its encoded bytes
                IPublicKey key = certs[0].PublicKey;
                // The encoded bytes of the first certificate in the peer chain are the input that
                // ApplySslPinning compares against its configured fingerprint.
                byte[] encodedPublicKey = key.GetEncoded();

                return SslUtilities.ApplySslPinning(hostname, encodedPublicKey); // verifies public key fingerprint
            }
        }
    }
}
