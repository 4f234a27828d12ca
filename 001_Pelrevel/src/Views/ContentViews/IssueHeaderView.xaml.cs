/*
 * Xamarin.Forms content view whose layout is defined entirely by its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class IssueHeaderView : ContentView
   {
      public IssueHeaderView ()
      {
         // Builds the XAML-declared element tree; named elements are unset before this call.
         InitializeComponent ();
      }
   }
}
