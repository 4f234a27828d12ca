/*
 * Models one option in a radio or check-box list: text, display text, two selection flags and a
 * check-changed command. When executed, the command calls a caller-supplied callback with this
 * option. The copy constructor builds a new option from an existing one, and the nested comparer
 * matches options by text and selection state.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    ///<summary> Class to create radio check box options
    ///</summary>
    public class RadioCheckOptionViewModel : BaseViewModel
    {
        private string _text;
        private string _displayText;
        private System.Windows.Input.ICommand checkChangedCommand;

        private bool isCheckBoxVisible;
        private bool isCheckBoxOptionSelected;

        private bool isOptionSelected;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                _displayText = value;
                OnPropertyChanged(nameof(DisplayText));
            }
        }

        /// <summary>
        /// Two options are equal when their Text matches ignoring case through ToUpper, with two
        /// null texts counting as equal, and their IsOptionSelected flags match. The hash XORs the
        /// Text hash with the flag's hash and is 0 for a null option.
        /// </summary>
        public class RadioCheckOptionComparer : IEqualityComparer<RadioCheckOptionViewModel>
        {
            public bool Equals(RadioCheckOptionViewModel a, RadioCheckOptionViewModel b)
            {
                return (a.Text?.ToUpper() == b.Text?.ToUpper()) && (a.IsOptionSelected == b.IsOptionSelected);
            }
            public int GetHashCode(RadioCheckOptionViewModel obj)
            {
                if (obj == null) return 0;
                int objTextHash = obj.Text == null ? 0 : obj.Text.GetHashCode();
                int objIsSelectedHash = obj.IsOptionSelected.GetHashCode();
                return objTextHash ^ objIsSelectedHash;
            }
        }

        public System.Windows.Input.ICommand CheckChangedCommand
		{
			get => checkChangedCommand;
			set
			{
				checkChangedCommand = value;
				OnPropertyChanged(nameof(CheckChangedCommand));
			}
		}

		public bool IsCheckBoxVisible
		{
			get => isCheckBoxVisible;
			set
			{
				isCheckBoxVisible = value;
				OnPropertyChanged(nameof(IsCheckBoxVisible));
			}
		}
		public bool IsCheckBoxOptionSelected
		{
			get => isCheckBoxOptionSelected;
			set
			{
				isCheckBoxOptionSelected = value;
				OnPropertyChanged(nameof(IsCheckBoxOptionSelected));
			}
		}

        public bool IsOptionSelected
        {
            get => isOptionSelected;
            set
            {
                isOptionSelected = value;
                OnPropertyChanged(nameof(IsOptionSelected));
            }
        }

        /// <summary>
        /// Lets a subclass build an option without a command, as PaymentCardViewModel does before
        /// setting its own.
        /// </summary>
        protected RadioCheckOptionViewModel()
        {
        }

        /// <summary>
        /// Copies Text, IsOptionSelected and IsCheckBoxOptionSelected from the source option, while
        /// DisplayText and IsCheckBoxVisible start at their defaults. The new command calls the
        /// callback with the copy, not the source.
        /// </summary>
        public RadioCheckOptionViewModel(RadioCheckOptionViewModel option, Action<RadioCheckOptionViewModel> methodName)
        {
            Text = option.Text;
            IsOptionSelected = option.IsOptionSelected;
            IsCheckBoxOptionSelected = option.IsCheckBoxOptionSelected;

            CheckChangedCommand = new Command(() =>
            {
                ExecuteCheckChangedCommand(methodName);
            });
        }

        public RadioCheckOptionViewModel(Action<RadioCheckOptionViewModel> methodName)
        {
            CheckChangedCommand = new Command(() =>
            {
                ExecuteCheckChangedCommand(methodName);
            });
        }

        /// <summary>
        /// The callback runs synchronously and receives this instance.
        /// </summary>
        protected void ExecuteCheckChangedCommand(Action<RadioCheckOptionViewModel> method)
        {
            method.Invoke(this);
        }
    }
}
