/*
 * Code-behind for a XAML cell, with its markup compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Pelrevel.Custom.Lobster.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductCell
    {
        public ProductCell()
        {
            // Builds the elements declared in the XAML markup.
            InitializeComponent();
        }
    }
}
