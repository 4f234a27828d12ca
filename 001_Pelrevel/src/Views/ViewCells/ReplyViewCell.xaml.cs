/*
 * List cell that, each time it appears, hands the Responder of its bound Reply to its
 * ReplyContentView as Author.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelrevel.Models;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplyViewCell : ViewCell
    {
        public ReplyViewCell()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A null or non-Reply binding context leaves Author as it was.
            if (BindingContext is Reply)
            {
                ReplyContentView.Author = (BindingContext as Reply).Responder;
            }
        }
    }
}
