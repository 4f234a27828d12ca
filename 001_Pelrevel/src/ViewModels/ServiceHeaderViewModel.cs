/*
 * Wraps a service header row so the services list can bind to it. It adds change notifications for
 * the price visibility flag and the wrapped ServiceItem, and keeps a reference to the
 * ServiceViewModel that created it.
 */
using pelrevel.mobile.BusinessLayer;
using System.Runtime.CompilerServices;
using System.ComponentModel;


namespace Pelrevel.ViewModels
{
    public class ServiceHeaderViewModel : ServiceHeaderItem , INotifyPropertyChanged
    {
        /// <summary>
        /// Declared with new, so raises here reach only handlers attached through this type, not
        /// ones attached through a ServiceHeaderItem reference.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        bool _ServicePriceVisibility;
        public bool ServicePriceVisibility
        {
            get { return _ServicePriceVisibility; }
            set
            {
                _ServicePriceVisibility = value;
                OnPropertyChanged("ServicePriceVisibility");
            }
        }

        ServiceItem serviceItem { get; set; }
        public ServiceItem ServiceItem
        {
            get { return serviceItem; }
            set
            {
                serviceItem = value;
                OnPropertyChanged("ServiceItem");
            }
        }

        public ServiceViewModel ParentVm { get; set; }

        public ServiceHeaderViewModel(ServiceViewModel parentVm)
        {
            this.ParentVm = parentVm;
        }
    }
}
