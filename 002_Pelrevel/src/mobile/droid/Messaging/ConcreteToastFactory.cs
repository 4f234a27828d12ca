/*
 * Shows shared-code messages as Android toasts on the application context and is registered for
 * Xamarin.Forms DependencyService.
 */
using Android.Content;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.Res;
using Android.Graphics;

[assembly: Xamarin.Forms.Dependency(typeof(pelrevel.mobile.droid.Messaging.ConcreteToastFactory))]
namespace pelrevel.mobile.droid.Messaging
{
    public class ConcreteToastFactory : IDisplayMessage
    {
        /// <summary>
        /// Every message shows as a long toast, whatever its message type.
        /// </summary>
        public void ShowToastMessage(string message, Message.MessageType mt)
        {
            var toastLength = ToastLength.Long;
            Toast.MakeText(global::Android.App.Application.Context, message, toastLength).Show();
        }

        // Shows the alert message as a short toast
        public void ShowAlertMessage(string title, string message)
        {
            // Only the message text reaches the toast, and the title is not shown.
            Toast.MakeText(global::Android.App.Application.Context, message, ToastLength.Short).Show();
        }
    }
}
