/*
 * A view that holds a Uri and a DataToPost string as bindable properties. It relays two navigation
 * callbacks outward. A navigating URL goes to the OnHybridWebViewNavigating event and then to the
 * binding context. A cancel signal goes only to the binding context. Each view-model call happens
 * only when the BindingContext implements IHybridWebViewViewModel; otherwise that part is silently
 * skipped.
 */
using System;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class HybridWebView : View
    {
        public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(HybridWebView), default(string));
        public static readonly BindableProperty DataToPostProperty = BindableProperty.Create("DataToPost", typeof(string), typeof(HybridWebView), default(string));

        public delegate void HybridWebViewNavigatingHandler(string url);
        public event HybridWebViewNavigatingHandler OnHybridWebViewNavigating;

        /// <summary>
        /// Subscribers to the event are invoked before the view model receives the same URL.
        /// </summary>
        public void HybridWebViewNavigating(string url)
        {
            OnHybridWebViewNavigating?.Invoke(url);
            if (BindingContext != null)
            {
                if (BindingContext is ViewModels.IHybridWebViewViewModel)
                {
                    (BindingContext as ViewModels.IHybridWebViewViewModel).HybridWebViewNavigatingAsync(url);
                }
            }
        }

        /// <summary>
        /// This passes no URL and does not raise the event. It only forwards a cancel-button click
        /// to the view model.
        /// </summary>
        public void ShouldOverrideUrlLoading()
        {
            if (BindingContext != null)
            {
                if (BindingContext is ViewModels.IHybridWebViewViewModel)
                {
                    (BindingContext as ViewModels.IHybridWebViewViewModel).HybridWebViewCancelButtonClick();
                }
            }
        }

        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public string DataToPost
        {
            get { return (string)GetValue(DataToPostProperty); }
            set { SetValue(DataToPostProperty, value); }
        }
    }
}
