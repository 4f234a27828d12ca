/*
 * Holds one filter entry with a name, a type string, a layout-visibility flag and an applied flag.
 * Each raises a change notification under its own property name when set.
 */
using System;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    public class Filter : BaseViewModel
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        private string _type;

        public string Type
        {
            get { return _type; }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Starts false, so the layout stays hidden until set.
        /// </summary>
        private bool _layoutVisibility;

        public bool LayoutVisibility
        {
            get { return _layoutVisibility; }
            set
            {
                _layoutVisibility = value;
                OnPropertyChanged("LayoutVisibility");
            }
        }


        /// <summary>
        /// Starts true, so a newly created filter counts as applied.
        /// </summary>
        private bool _isApplied = true;

        public bool IsApplied
        {
            get { return _isApplied; }
            set
            {
                _isApplied = value;
                OnPropertyChanged("IsApplied");
            }
        }


    }
}
