/*
 * Turns a WebView's Navigating and Navigated events into bindable ICommand properties, so a view
 * model can react to page loads without code-behind. The constructor wires both events once. Each
 * handler passes the event args straight to the matching command as its parameter.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class CustomWebView : WebView
    {
        public CustomWebView()
        {
            this.Navigated += CustomWebView_Navigated;
            this.Navigating += CustomWebView_Navigating;
        }

        private void CustomWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // The command runs inside the event handler, so it can set e.Cancel to stop the
            // navigation. A null command is skipped, and CanExecute is never checked.
            NavigatingCommand?.Execute(e);
        }

        private void CustomWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            NavigatedCommand?.Execute(e);
        }
        
        /// <summary>
        /// Both command properties default to null, so navigation goes on normally until a command
        /// is bound.
        /// </summary>
        public static readonly BindableProperty NavigatingCommandProperty
            = BindableProperty
                .Create(nameof(NavigatingCommand), typeof(System.Windows.Input.ICommand), typeof(CustomWebView), (object)null);
        public static readonly BindableProperty NavigatedCommandProperty
            = BindableProperty
                .Create(nameof(NavigatedCommand), typeof(System.Windows.Input.ICommand), typeof(CustomWebView), (object)null);

        public System.Windows.Input.ICommand NavigatingCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(NavigatingCommandProperty); }
            set { SetValue(NavigatingCommandProperty, value); }
        }
        public System.Windows.Input.ICommand NavigatedCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(NavigatedCommandProperty); }
            set { SetValue(NavigatedCommandProperty, value); }
        }
    }
}
