/*
 * Bindable header for usage data that keeps its column count observable and holds a reference back
 * to the owning page view model, passed in through the constructor.
 */
using System;

namespace Pelrevel.ViewModels
{
    class UsageHeaderViewModel : BaseViewModel
    {
        private int noOfColumns;
        public int NoOfColumns
        {

            get => this.noOfColumns;

            set
            {
                this.noOfColumns = value;
                this.OnPropertyChanged(nameof(NoOfColumns));
            }
        }
        public String BalanceType { get; set; }
        public string VolumeTitle { get; set; }
        public string SortType { get; set; }
        public UsagePageViewModel ParentVm { get; set; }
        public UsageHeaderViewModel(UsagePageViewModel parentVm)
        {
            ParentVm = parentVm;
        }
    }
}
