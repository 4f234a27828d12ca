/*
 * Code-behind for a list cell whose ellipsis click passes the bound header's service item to its
 * parent view model to show service options, if either of two settings is "On".
 */
using System;
using Pelrevel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceHeaderCell : ViewCell
    {
        public ServiceHeaderCell()
        {
            InitializeComponent();
        }

        private void OnEllipsisClicked(object sender, EventArgs e)
        {
            // Only the exact string "On" enables this, so other casing or values make the click do
            // nothing.
            if (CoreSettings.Current.FuncSwitchIssuesOnOff.Equals("On") || CoreSettings.Current.FuncNetworkSettingOnOff.Equals("On"))
            {
                // The click is also ignored when the binding context is null or of another type.
                if (BindingContext is ServiceHeaderViewModel)
                {
                    (BindingContext as ServiceHeaderViewModel).ParentVm.ShowServiceOptions((BindingContext as ServiceHeaderViewModel).ServiceItem);
                }
            }
        }
    }
}
