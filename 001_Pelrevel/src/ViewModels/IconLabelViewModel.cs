/*
 * Holds the bindable state of an icon with a label: visibility, enabled state, icon source, label
 * resource, icon colour and a tap command. Each setter stores the value and raises a change
 * notification named after its property.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelrevel.ViewModels
{
    partial class IconLabelViewModel : BaseViewModel
    {
        /// <summary>
        /// A new instance starts hidden but enabled, so it must be made visible explicitly.
        /// </summary>
        private bool isViewVisible;
        private bool isViewEnabled = true;
        private string _iconSource;
        private string _labelResource;
        private ICommand _labelCommand;
        private Color _iconColor;

        public bool IsViewVisible
        {
            get { return isViewVisible; }
            set { isViewVisible = value; OnPropertyChanged("IsViewVisible");}
        }

        public bool IsViewEnabled
        {
            get { return isViewEnabled; }
            set { isViewEnabled = value; OnPropertyChanged("IsViewEnabled"); }
        }

        public string IconSource
        {
            get { return _iconSource; }
            set { _iconSource = value; OnPropertyChanged("IconSource"); }
        }

        public string LabelResource
        {
            get { return _labelResource; }
            set { _labelResource = value; OnPropertyChanged("LabelResource"); }
        }

        /// <summary>
        /// Kept in the _iconColor field declared above.
        /// </summary>
        public Color IconColor
        {
            get { return _iconColor; }
            set { _iconColor = value; OnPropertyChanged("IconColor"); }
        }

        /// <summary>
        /// The tap command is kept in _labelCommand but notifies under the name "TapCommand", which
        /// is what bindings must use.
        /// </summary>
        public ICommand TapCommand
        {
            get { return _labelCommand; }
            set { _labelCommand = value; OnPropertyChanged("TapCommand"); }
        }
    }
}
