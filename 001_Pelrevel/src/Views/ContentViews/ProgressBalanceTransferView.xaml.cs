/*
 * Hosts a XAML content view whose Amount entry undoes any edit that parses to a number above its
 * MaxValue.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgressBalanceTransferView : ContentView
    {
        public ProgressBalanceTransferView()
        {
            InitializeComponent();
        }

        void Amount_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            double dblNewValue;
            // Text that doesn't parse is left as typed.
            if ((!string.IsNullOrEmpty(Amount.Text)) & (double.TryParse(e.NewTextValue, out dblNewValue)))
            {
                // With MaxValue 500, typing 600 restores the previous text.
                if (dblNewValue > Amount.MaxValue)
                {
                    Amount.Text = e.OldTextValue;
                }
            }
        }

    }
}
