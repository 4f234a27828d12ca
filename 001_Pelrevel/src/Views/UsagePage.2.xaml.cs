using Pelrevel.CellSelectors;
using Pelrevel.CellTemplate;
using Pelrevel.Helpers;
using Pelrevel.Interface;
using Pelrevel.Models;
using Pelrevel.RecycleViewTemplate;
using Pelrevel.Services;
using Pelrevel.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsagePage : ContentPage
    {
        public UsagePage()
        {
            // Builds the compiled XAML tree; named elements such as sortView and filterView stay
            // null until this runs.
            InitializeComponent();
        }
    }
}
