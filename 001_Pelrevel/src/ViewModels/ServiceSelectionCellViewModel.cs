/*
 * Holds one row of the service picker: identifiers and display text copied from an authorised
 * service, plus a selection flag, which is the only member here that raises a change notification.
 */
using Pelrevel.Helpers;

namespace Pelrevel.ViewModels
{
    public class ServiceSelectionCellViewModel : ObservableObject
    {
        public string Identifier { get; set; }

        public string TariffName { get; set; }

        public string AccountNoDisplay { get; set; }

        public string AccessNo { get; set; }

        public string AccountNo { get; set; }

        private bool selectedService = false;
        public bool SelectedService { get { return selectedService; } set { selectedService = value; OnPropertyChanged("SelectedService"); } }

        public string AccessNoDisplayText { get; set; }

        public bool IsAccessNoDisplayType { get; set; }
    }
}
