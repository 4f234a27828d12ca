/*
 * Table cell whose layout is built from its XAML by the constructor, and whose donut chart
 * animation can be started on demand by code in the same assembly.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelrevel.Controls;
using Pelrevel.ViewModels;

namespace Pelrevel.Views.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceViewCell : ViewCell
    {
        public ServiceViewCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Delegates to DonutChart's own StartAnimation.
        /// </summary>
        internal void StartAnimation()
        {
            DonutChart.StartAnimation();
        }
    }
}
