// What Android's WebView does for the app: loads the page its Source names, raises Navigating before each
// address (the app may cancel it) and Navigated after the load (Success, or Failure when the server does not
// answer), follows redirects and a page's meta refresh, posts a page's form when the user fills it in (the
// `signin` command) or presses its submit button, and follows a link the user taps. The payment pages'
// HybridWebView is loaded as HybridWebViewRenderer and its web client do (Attach(HybridWebView)).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Controls;
using Pelrevel.Helpers;
using Xamarin.Forms;

namespace Pelrevel.Headless
{
    public sealed class Web
    {
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true });
        private static readonly ConditionalWeakTable<View, Web> Views = new ConditionalWeakTable<View, Web>();
        private readonly View view;

        private Web(View view)
        {
            this.view = view;
        }

        public string Url { get; private set; }
        public string Html { get; private set; }
        public bool Failed { get; private set; }

        public static Web Of(View view) => Views.GetValue(view, v => new Web(v));

        internal static void Attach(WebView view)
        {
            var web = Of(view);
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    web.LoadSource();
            };
            view.ReloadRequested += (s, e) => web.Go(web.Url);
            web.LoadSource();
        }

        /// <summary>
        /// The renderer: by the gateway type, cybersource posts DataToPost to Uri, mastercard loads Uri as the page's
        /// HTML. Its web client passes each address to the element, and the gateway's cancel address to its cancel
        /// handler instead of loading it.
        /// </summary>
        internal static void Attach(HybridWebView view)
        {
            var web = Of(view);
            view.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != HybridWebView.UriProperty.PropertyName && e.PropertyName != HybridWebView.DataToPostProperty.PropertyName)
                    return;
                var type = BusinessManager.GetConfig(true).GatewayPaymentType;
                if (type == "cybersource" && e.PropertyName == HybridWebView.DataToPostProperty.PropertyName)
                    Device.BeginInvokeOnMainThread(() => _ = web.Navigate(view.Uri, new StringContent(view.DataToPost, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")));
                else if (type == "mastercard" && e.PropertyName == HybridWebView.UriProperty.PropertyName)
                    Device.BeginInvokeOnMainThread(() => web.Load("about:blank", view.Uri));
            };
        }

        /// <summary>The page as a user reads it: its address and text.</summary>
        public string Describe()
        {
            if (Url == null && Html == null)
                return "(blank)";
            if (Failed)
                return "could not load " + Url.Split('?')[0];
            var html = Regex.Replace(Html ?? "", "<input\\b[^>]*>", m => Submit(m.Value) ? " [" + Attribute(m.Value, "value") + "] " : "", RegexOptions.IgnoreCase);
            var text = Regex.Replace(Regex.Replace(html, "<(script|style|title)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " · ");
            text = Regex.Replace(WebUtility.HtmlDecode(text), "\\s*(·\\s*)+", " · ").Trim(' ', '·');
            return (text.Length > 200 ? text.Substring(0, 200) + "…" : text) + "  (" + Url.Split('?')[0] + ")";
        }

        private void LoadSource()
        {
            switch (((WebView)view).Source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url):
                    Go(url.Url);
                    break;
                case HtmlWebViewSource html:
                    Load(html.BaseUrl, html.Html);
                    break;
            }
        }

        private void Load(string baseUrl, string html)
        {
            Url = baseUrl;
            Html = html;
            Failed = false;
            Navigated(Url, WebNavigationResult.Success);
            Refresh();
        }

        /// <summary>A page that sends the browser on (meta refresh) is followed at once.</summary>
        private void Refresh()
        {
            var meta = Regex.Match(Html ?? "", "<meta\\b[^>]*http-equiv\\s*=\\s*[\"']refresh[^>]*>", RegexOptions.IgnoreCase);
            var to = Regex.Match(meta.Success ? Attribute(meta.Value, "content") ?? "" : "", "url=(.+)$", RegexOptions.IgnoreCase);
            if (to.Success)
                Go(new Uri(new Uri(Url), to.Groups[1].Value.Trim()).ToString());
        }

        private static bool Submit(string input) => string.Equals(Attribute(input, "type"), "submit", StringComparison.OrdinalIgnoreCase);

        /// <summary>What the user can tap on the page: its form's submit buttons (the form is posted as it stands) and its links.</summary>
        public List<(string Name, Func<Task> Tap)> Taps()
        {
            var taps = Regex.Matches(Html ?? "", "<input\\b[^>]*>", RegexOptions.IgnoreCase).Where(m => Submit(m.Value))
                .Select(m => (Attribute(m.Value, "value") ?? "Submit", (Func<Task>)(() => SignIn("", "")))).ToList();
            foreach (Match link in Regex.Matches(Html ?? "", "<a\\b([^>]*)>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var href = new Uri(new Uri(Url), Attribute(link.Groups[1].Value, "href") ?? "").ToString();
                taps.Add((WebUtility.HtmlDecode(Regex.Replace(link.Groups[2].Value, "<[^>]+>", "")).Trim(), () => Navigate(href, null)));
            }
            return taps;
        }

        private async void Go(string url) => await Navigate(url, null);

        /// <summary>Fills in the page's form with the user's name and password (hidden fields kept) and posts it.</summary>
        public Task SignIn(string user, string password)
        {
            var form = Regex.Match(Html ?? "", "<form\\b([^>]*)>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!form.Success)
                throw new ScreenError("the web page shows no form");
            var fields = new List<KeyValuePair<string, string>>();
            foreach (Match input in Regex.Matches(form.Groups[2].Value, "<input\\b([^>]*)>", RegexOptions.IgnoreCase))
            {
                string name = Attribute(input.Value, "name"), type = (Attribute(input.Value, "type") ?? "text").ToLowerInvariant();
                if (name == null || type == "submit" || type == "button")
                    continue;
                fields.Add(new KeyValuePair<string, string>(name,
                    type == "password" ? password : type == "hidden" ? Attribute(input.Value, "value") ?? "" : user));
            }
            var action = new Uri(new Uri(Url), Attribute(form.Groups[1].Value, "action") ?? Url).ToString();
            return Navigate(action, new FormUrlEncodedContent(fields));
        }

        private static string Attribute(string tag, string name)
        {
            var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)')", RegexOptions.IgnoreCase);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
        }

        /// <summary>One navigation: Navigating (cancellable), the request, redirects, then Navigated.</summary>
        private async Task Navigate(string url, HttpContent post)
        {
            for (int redirects = 0; redirects < 10; redirects++)
            {
                if (!Navigating(url))
                    return;
                Url = url;
                HttpResponseMessage response;
                try
                {
                    if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        throw new HttpRequestException("unknown address scheme");
                    response = post == null ? await Http.GetAsync(url) : await Http.PostAsync(url, post);
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    Failed = true;
                    Html = null;
                    Navigated(url, WebNavigationResult.Failure);
                    return;
                }
                if ((int)response.StatusCode / 100 == 3 && response.Headers.Location != null)
                {
                    var location = response.Headers.Location;
                    url = location.IsAbsoluteUri ? location.OriginalString : new Uri(new Uri(url), location).ToString();
                    post = null;
                    continue;
                }
                Failed = false;
                Html = await response.Content.ReadAsStringAsync();
                Navigated(url, WebNavigationResult.Success);
                Refresh();
                return;
            }
        }

        /// <summary>Before each address: false when the app cancels it, or for a HybridWebView when it is the gateway's cancel address.</summary>
        private bool Navigating(string url)
        {
            if (view is HybridWebView hybrid)
            {
                if (url.Contains(Constants.TransactionCancelled))
                {
                    hybrid.ShouldOverrideUrlLoading();
                    return false;
                }
                hybrid.HybridWebViewNavigating(url);
                return true;
            }
            var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)view).SendNavigating(navigating);
            return !navigating.Cancel;
        }

        private void Navigated(string url, WebNavigationResult result) =>
            (view as IWebViewController)?.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
    }
}
