/*
 * Passes text typed into an entry to the destination filter of the view's bound view model.
 */
using Pelrevel.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DestinationView : ContentView
    {
        public DestinationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The binding context must be a UsagePageViewModel; any other context makes the cast null
        /// and the assignment throw.
        /// </summary>
        private void Destination_Entered(System.Object sender, System.EventArgs e)
        {
            (base.BindingContext as UsagePageViewModel).FilterDestination = ((Entry)sender).Text;

        }
    }
}
