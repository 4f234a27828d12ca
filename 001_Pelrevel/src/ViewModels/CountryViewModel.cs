/*
 * Wraps a country as a selectable option whose code raises a change notification when set. Taps on
 * the option go to a callback supplied by the caller, which receives the tapped instance. The copy
 * constructor copies text, code and selection state, and binds a new callback.
 */
using System;

namespace Pelrevel.ViewModels
{
    public class CountryViewModel : RadioCheckOptionViewModel
    {
        public String _countryCode;
        public string CountryCode
        {
            get { return _countryCode; }
            set
            {
                _countryCode = value;
                OnPropertyChanged("CountryCode");
            }
        }

        /// <summary>
        /// CheckChangedCommand passes this instance to methodName, so one handler can serve every
        /// country in a list and still tell which one was tapped.
        /// </summary>
        public CountryViewModel(Action<CountryViewModel> methodName)
        {
            this.CheckChangedCommand = new Xamarin.Forms.Command(() => { this.ExecuteCheckChangedCommand(methodName); });
        }

        public CountryViewModel(CountryViewModel country, Action<CountryViewModel> methodName)
        {
            this.Text = country.Text;
            this.CountryCode = country.CountryCode;
            this.IsOptionSelected = country.IsOptionSelected;
            this.CheckChangedCommand = new Xamarin.Forms.Command(() => { this.ExecuteCheckChangedCommand(methodName); });
        }

        private void ExecuteCheckChangedCommand(Action<CountryViewModel> method)
        {
            method.Invoke(this);
        }
    }
}
