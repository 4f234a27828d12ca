/*
 * Shows the platform version name followed by the release number in parentheses, e.g. "3.1" and
 * "9" give "3.1 (9)".
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            lblVersion.Text = DependencyService.Get<VersionManager>().GetVersionName() + " (" + CoreSettings.Current.ReleaseNumber + ")";
        }
    }
}
