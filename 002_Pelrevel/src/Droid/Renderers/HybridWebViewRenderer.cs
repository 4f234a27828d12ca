/*
 * Hosts a HybridWebView in a native Android WebView and drives it from element property changes.
 * Depending on the configured gateway payment type, a change of DataToPost posts that text to Uri,
 * or a change of Uri loads Uri's text as an HTML page. CustomWebViewClient reports each started
 * page back through the renderer to the element. It also tells the element to stop when the
 * address contains the cancel or error marker.
 */
using System.Text;
using Android.Content;
using Android.Webkit;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Controls;
using Pelrevel.Helpers;
using Pelrevel.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ViewRenderer = Xamarin.Forms.Platform.Android.ViewRenderer<Pelrevel.Controls.HybridWebView, Android.Webkit.WebView>;

[assembly: ExportRenderer(typeof(HybridWebView), typeof(HybridWebViewRenderer))]
namespace Pelrevel.Droid.Renderers
{
    public class HybridWebViewRenderer : ViewRenderer
    {
        /// <summary>
        /// Context taken from the constructor, used to create the native WebView.
        /// </summary>
        Context _context;

        public HybridWebViewRenderer(Context context) : base(context)
        {
            _context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The native WebView is built only when there is no control yet, so later element
            // changes reuse the same WebView and its clients.
            if (Control == null)
            {
                var webView = new Android.Webkit.WebView(_context);
                // Script and DOM storage are turned on for every page this WebView loads.
                webView.Settings.JavaScriptEnabled = true;
                webView.Settings.DomStorageEnabled = true;
                webView.SetWebViewClient(new CustomWebViewClient(this));
                webView.SetWebChromeClient(new FormsWebChromeClient());

                SetNativeControl(webView);
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The config is fetched again on each property change. A gateway type matching neither
            // literal leaves the WebView untouched.
            if (BusinessManager.GetConfig(true).GatewayPaymentType.Equals("cybersource"))
            {
                if (e.PropertyName.Equals("DataToPost"))
                {
                    // The body is the UTF-8 bytes of DataToPost, sent as a POST to the element's
                    // current Uri.
                    byte[] postData = Encoding.UTF8.GetBytes(Element.DataToPost);
                    Control.PostUrl(Element.Uri, postData);
                }
            }
            else if (BusinessManager.GetConfig(true).GatewayPaymentType.Equals("mastercard"))
            {
                if (e.PropertyName.Equals("Uri"))
                {
                    // In this mode Uri carries HTML markup rather than an address. It is loaded as
                    // text/html with an empty base URL and an empty history URL.
                    Control.LoadDataWithBaseURL("", Element.Uri, "text/html", "UTF-8", "");
                }
            }
        }

        public void WebViewNavigating(string url)
        {
            // Element is read into a local and null-checked, so a callback arriving after the
            // renderer has lost its element does nothing.
            HybridWebView element = Element;
            element?.HybridWebViewNavigating(url);
        }

        public void ShouldOverrideUrlLoading()
        {
            HybridWebView element = Element;
            element?.ShouldOverrideUrlLoading();
        }
    }

    /// <summary>
    /// Reports each page the hosted payment opens to the view, where the view model looks for the
    /// success indicator; a cancelled (/canceled) or declined (/error) payment page leaves it.
    /// </summary>
    public class CustomWebViewClient : WebViewClient
    {
        /// <summary>
        /// The renderer this client reports to, set once in the constructor.
        /// </summary>
        readonly HybridWebViewRenderer _renderer;

        public CustomWebViewClient(HybridWebViewRenderer renderer)
        {
            _renderer = renderer;
        }

        /// <summary>
        /// Called once per page, after redirects, so a form post that redirects to the result page
        /// is reported with the result page's address.
        /// </summary>
        public override void OnPageStarted(Android.Webkit.WebView view, string url, Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            // Every started page is reported before the cancel and error check, so the element
            // also sees those addresses.
            _renderer.WebViewNavigating(url);
            if (url.Contains(Constants.TransactionCancelled) || url.Contains(Constants.TransactionError))
            {
                _renderer.ShouldOverrideUrlLoading();
            }
        }
    }
}
