/*
 * Holds a single activity's type and description as bindable properties. Each setter raises
 * OnPropertyChanged with its property name so that bound views update; the class has no other
 * logic.
 */
using System;

namespace Pelrevel.ViewModels
{
    public class ServiceActivityViewModel : BaseViewModel
    {
        private string _type;
        public string Type
        {
            get => _type;
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        private string _activityDescription;
        public string ActivityDescription
        {
            get => _activityDescription;
            set
            {
                _activityDescription = value;
                OnPropertyChanged("ActivityDescription");
            }
        }

        public ServiceActivityViewModel()
        {
        }
    }
}
