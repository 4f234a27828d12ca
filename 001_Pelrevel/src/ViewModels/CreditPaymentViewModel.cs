/*
 * Represents a pay-by-credit option in a payment choice list. It holds display strings for the
 * credit amount, the charge and a leading label, plus flags for whether the option shows and
 * whether it can be chosen. Each setter raises a change notification under its own property name.
 * Tapping the option runs CheckChangedCommand, which hands this instance to the callback given at
 * construction.
 */
using System;
using Pelrevel.ResX;

namespace Pelrevel.ViewModels
{
    class CreditPaymentViewModel : RadioCheckOptionViewModel
    {
        private String _credit;
        public string Credit
        {
            get { return _credit; }
            set
            {
                _credit = value;
                OnPropertyChanged("Credit");
            }
        }

        private String _charge;
        public string Charge
        {
            get { return _charge; }
            set
            {
                // Assigning "5.00" makes the property read back as "5.00 ". Writing the read value
                // back adds a second space.
                _charge = value + " "; //add space
                OnPropertyChanged("Charge");
            }
        }

        private String _creditFirstSubstring;
        public string CreditFirstSubstring
        {
            get { return _creditFirstSubstring; }
            set
            {
                _creditFirstSubstring = value;
                OnPropertyChanged("CreditFirstSubstring");
            }
        }

        private bool _isPayByCreditVisible;
        public bool IsPayByCreditVisible
        {
            get { return _isPayByCreditVisible; }
            set
            {
                _isPayByCreditVisible = value;
                OnPropertyChanged("IsPayByCreditVisible");
            }
        }

        private bool _isPayByCreditEnabled;
        public bool IsPayByCreditEnabled
        {
            get { return _isPayByCreditEnabled; }
            set
            {
                _isPayByCreditEnabled = value;
                OnPropertyChanged("IsPayByCreditEnabled");
            }
        }

        public CreditPaymentViewModel(Action<CreditPaymentViewModel> methodName)
        {
            // The resource label also gets one trailing space, in the same way Charge does.
            this.CreditFirstSubstring = AppResources.CreditFirstSubstring + " ";
            this.CheckChangedCommand = new Xamarin.Forms.Command(() => { this.ExecuteCheckChangedCommand(methodName); });
        }

        private void ExecuteCheckChangedCommand(Action<CreditPaymentViewModel> method)
        {
            method.Invoke(this);
        }
    }
}
