/*
 * Code-behind for a XAML content view whose constructor only loads its compiled markup.
 */
using Pelrevel.Controls;
using Pelrevel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BillHeaderView : ContentView
	{
        public BillHeaderView ()
		{
			
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent ();

        }
    }
}
