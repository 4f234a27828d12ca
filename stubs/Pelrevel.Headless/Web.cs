// What Android's WebView does for the app: loads the page its Source names, raises Navigating before each
// address (the app may cancel it) and Navigated after the load (Success, or Failure when the server does not
// answer), follows redirects, and posts a page's form when the user fills it in (the `signin` command).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelrevel.Headless
{
    public sealed class Web
    {
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true });
        private static readonly ConditionalWeakTable<WebView, Web> Views = new ConditionalWeakTable<WebView, Web>();
        private readonly WebView view;

        private Web(WebView view)
        {
            this.view = view;
        }

        public string Url { get; private set; }
        public string Html { get; private set; }
        public bool Failed { get; private set; }

        public static Web Of(WebView view) => Views.GetValue(view, v => new Web(v));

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

        /// <summary>The page as a user reads it: its address and text.</summary>
        public string Describe()
        {
            if (Url == null && Html == null)
                return "(blank)";
            if (Failed)
                return "could not load " + Url.Split('?')[0];
            var text = Regex.Replace(Regex.Replace(Html ?? "", "<(script|style|title)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " · ");
            text = Regex.Replace(WebUtility.HtmlDecode(text), "\\s*(·\\s*)+", " · ").Trim(' ', '·');
            return (text.Length > 200 ? text.Substring(0, 200) + "…" : text) + "  (" + Url.Split('?')[0] + ")";
        }

        private void LoadSource()
        {
            switch (view.Source)
            {
                case UrlWebViewSource url when !string.IsNullOrEmpty(url.Url):
                    Go(url.Url);
                    break;
                case HtmlWebViewSource html:
                    Url = html.BaseUrl;
                    Html = html.Html;
                    Failed = false;
                    Navigated(Url, WebNavigationResult.Success);
                    break;
            }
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
                var navigating = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
                ((IWebViewController)view).SendNavigating(navigating);
                if (navigating.Cancel)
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
                return;
            }
        }

        private void Navigated(string url, WebNavigationResult result) =>
            ((IWebViewController)view).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
    }
}
