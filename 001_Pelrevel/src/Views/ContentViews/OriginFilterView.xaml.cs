/*
 * Code-behind that forwards each text change in the XAML view to the bound UsagePageViewModel's
 * search.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OriginFilterView : ContentView
	{
		public OriginFilterView ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// BindingContext must be a UsagePageViewModel, or the cast yields null and the call
		/// throws.
		/// </summary>
		void SearchCommand (System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
			(BindingContext as ViewModels.UsagePageViewModel).SearchCommandExecute ();
        }
	}
}
