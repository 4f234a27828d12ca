/*
 * Constructs the usage page and loads its XAML-defined layout.
 */
using Pelrevel.CellSelectors;
using Pelrevel.Helpers;
using Pelrevel.Models;
using Pelrevel.Services;
using Pelrevel.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    public partial class UsagePage : ContentPage
    {
        public UsagePage()
        {
            // Named XAML elements stay null until this call, so code that uses them must come
            // after it.
            InitializeComponent();
        }
    }
}
