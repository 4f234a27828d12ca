/*
 * Defines a page, with its navigation bar hidden, whose label shows the localized AppNotSupported
 * text.
 */
using Pelrevel.ResX;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PromtUpdatePage : ContentPage
    {
        public PromtUpdatePage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // PromptLabel exists only after InitializeComponent loads the XAML.
            PromptLabel.Text = AppResources.AppNotSupported;
        }
    }
}
