using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenerateQRCodePage : ContentPage
    {
        public GenerateQRCodePage(string QRValue)
        {
            // Builds the XAML layout; lblAccountNumber stays null until this call returns.
            InitializeComponent();
            lblAccountNumber.Text = QRValue;
        }
    }
}
