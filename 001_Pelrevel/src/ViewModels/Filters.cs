/*
 * Holds the state of a filter panel: the list of Filter entries, preset start and end dates, names
 * of inactive usage-count filters, and content filters for a home country, roaming locations,
 * origins and destination text. Each setter replaces the whole value and raises a change
 * notification. The ObservableCollections also report their own item changes, while adding to the
 * plain InactiveFilters list reports nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Pelrevel.Models;

namespace Pelrevel.ViewModels
{
    public class Filters : BaseViewModel
    {
        private ObservableCollection<Filter> _filtersList = new ObservableCollection<Filter>();

        public ObservableCollection<Filter> FiltersList
        {
            get { return _filtersList; }
            set
            {
                _filtersList = value;
                OnPropertyChanged("FiltersList");
            }
        }


        #region Preset Dates
        /// <summary>
        /// Both presets start at the local time when the instance is created, time of day included.
        /// Because they are nullable, either one can be cleared to null.
        /// </summary>
        private System.Nullable<System.DateTime> _startDatePreset = System.DateTime.Now;

        public System.Nullable<System.DateTime> StartDatePreset
        {
            get { return _startDatePreset; }
            set
            {
                _startDatePreset = value;
                OnPropertyChanged("StartDatePreset");
            }
        }

        private System.Nullable<System.DateTime> _endDatePreset = System.DateTime.Now;

        public System.Nullable<System.DateTime> EndDatePreset
        {
            get
            {
                return _endDatePreset;
            }
            set
            {
                _endDatePreset = value;
                OnPropertyChanged("EndDatePreset");
            }
        }
        #endregion

        #region Usage Count filters
        /// <summary>
        /// Starts empty, so a new instance marks no filter inactive.
        /// </summary>
        private List<string> _inactiveFilters = new List<string>();
        public List<string> InactiveFilters
        {
            get { return _inactiveFilters; }
            set
            {
                _inactiveFilters = value;
                OnPropertyChanged("InactiveFilters");
            }
        }
        #endregion

        #region Content Filters
        /// <summary>
        /// Home starts null while the collections start empty, so it must be checked before use.
        /// </summary>
        private CountryViewModel _home;
        public CountryViewModel Home
        {
            get { return _home; }
            set
            {
                _home = value;
                OnPropertyChanged("Home");
            }
        }

        private ObservableCollection<CountryViewModel> _roamingLocations = new ObservableCollection<CountryViewModel>();
        public ObservableCollection<CountryViewModel> RoamingLocations
        {
            get { return _roamingLocations; }
            set
            {
                _roamingLocations = value;
                OnPropertyChanged("RoamingLocations");
            }
        }
        /// <summary>
        /// Origins holds plain options rather than CountryViewModel entries, so these items carry
        /// no country code.
        /// </summary>
        private ObservableCollection<RadioCheckOptionViewModel> _origins = new ObservableCollection<RadioCheckOptionViewModel>();
        public ObservableCollection<RadioCheckOptionViewModel> Origins
        {
            get { return _origins; }
            set
            {
                _origins = value;
                OnPropertyChanged("Origins");
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        private string _destinationText = "";
        public string DestinationText
        {
            get { return _destinationText; }
            set
            {
                _destinationText = value;
                OnPropertyChanged("DestinationText");
            }
        }
        #endregion

    }
}
