using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Forwards WebView navigation events to bindable commands so a view model can react without
    /// code-behind.
    /// </summary>
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {
            this.Navigated += CustomWebView_Navigated;
            this.Navigating += CustomWebView_Navigating;
        }

        /// <summary>
        /// Runs before the page loads, so the command can set e.Cancel to stop the navigation.
        /// </summary>
        private void CustomWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // With no command bound, the event is ignored.
            ((System.Windows.Input.ICommand)GetValue(NavigatingCommandProperty))?.Execute(e);
        }

        /// <summary>
        /// Runs after loading ends and carries the navigation result in e.
        /// </summary>
        private void CustomWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            ((System.Windows.Input.ICommand)GetValue(NavigatedCommandProperty))?.Execute(e);
        }
        
        public static readonly BindableProperty NavigatingCommandProperty
            = BindableProperty
                .Create(nameof(NavigatingCommand), typeof(System.Windows.Input.ICommand), typeof(CustomWebView), (object)null);
        public static readonly BindableProperty NavigatedCommandProperty
            = BindableProperty
                .Create(nameof(NavigatedCommand), typeof(System.Windows.Input.ICommand), typeof(CustomWebView), (object)null);

        public Command<WebNavigatingEventArgs> NavigatingCommand
        {
            get { return (Command<WebNavigatingEventArgs>)GetValue(NavigatingCommandProperty); }
            set { SetValue(NavigatingCommandProperty, value); }
        }
        public Command<WebNavigatedEventArgs> NavigatedCommand
        {
            get { return (Command<WebNavigatedEventArgs>)GetValue(NavigatedCommandProperty); }
            set { SetValue(NavigatedCommandProperty, value); }
        }
    }
}
