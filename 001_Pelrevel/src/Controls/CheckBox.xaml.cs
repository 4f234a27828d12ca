/*
 * A tappable check box view that shows one of four child elements, chosen by whether it is checked
 * and whether it is enabled. Changes to IsChecked or IsCheckBoxEnabled, from code or from
 * bindings, go through checkedPropertyChanged into ApplyCheckedState, which picks the element to
 * show. A tap on mainContainer flips IsChecked only while the box is enabled, then runs
 * CheckedChangedCommand. The label text follows LabelResource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckBox : ContentView
    {

        /// <summary>
        /// IsChecked and IsCheckBoxEnabled share this callback, so toggling enabled also swaps
        /// between the enabled and disabled look. Both default to false, so a new instance is
        /// unchecked and ignores taps.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create("IsChecked", typeof(bool), typeof(CheckBox), false, propertyChanged: checkedPropertyChanged);
        public static readonly BindableProperty IsCheckBoxEnabledProperty = BindableProperty.Create("IsCheckBoxEnabled", typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: checkedPropertyChanged);
        /// <summary>
        /// Copies the new value straight into controlLabel; a null value leaves the label with null
        /// text.
        /// </summary>
        public static readonly BindableProperty LabelResourceProperty = BindableProperty.Create("LabelResource", typeof(string), typeof(CheckBox), "", propertyChanged: (bindable, oldValue, newValue) => { ((CheckBox)bindable).controlLabel.Text = newValue?.ToString(); });
        /// <summary>
        /// Typed as Command rather than ICommand, so a bound value must be a Command instance.
        /// </summary>
        public static readonly BindableProperty CheckedChangedCommandProperty = BindableProperty.Create("CheckedChangedCommand", typeof(Command), typeof(CheckBox));
        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create("LabelStyle", typeof(Style), typeof(CheckBox), null, BindingMode.TwoWay);
        public static readonly BindableProperty LabelTextFontProperty = BindableProperty.Create("LabelTextFont", typeof(Font), typeof(CheckBox), Font.Default, BindingMode.TwoWay);
        public static readonly BindableProperty LabelTextFontSizeProperty = BindableProperty.Create("LabelTextFontSize", typeof(double), typeof(CheckBox), 10.0, BindingMode.TwoWay);
        public static readonly BindableProperty LabelTextColorProperty = BindableProperty.Create("LabelTextColor", typeof(Color), typeof(CheckBox), Color.Default, BindingMode.TwoWay);

        public CheckBox()
        {
            InitializeComponent();
            // Bindings set on the label then resolve against this control's properties, such as
            // LabelTextColor or LabelStyle.
            this.controlLabel.BindingContext = this;
            // Default values raise no propertyChanged, so this call is what makes the visible
            // element match the initial unchecked, disabled state.
            this.setCheckedState(IsChecked);
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Command = new Command(tapped);
            this.mainContainer.GestureRecognizers.Add(tapGestureRecognizer);
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        public bool IsCheckBoxEnabled
        {
            get { return (bool)GetValue(IsCheckBoxEnabledProperty); }
            set { SetValue(IsCheckBoxEnabledProperty, value); }
        }
        public string LabelResource
        {
            get { return (string)GetValue(LabelResourceProperty); }
            set { SetValue(LabelResourceProperty, value); }
        }
        public Command CheckedChangedCommand
        {
            get { return (Command)GetValue(CheckedChangedCommandProperty); }
            set { SetValue(CheckedChangedCommandProperty, value); }
        }
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }
        public Font LabelTextFont
        {
            get { return (Font)GetValue(LabelTextFontProperty); }
            set { SetValue(LabelTextFontProperty, value); }
        }
        public double LabelTextFontSize
        {
            get { return (double)GetValue(LabelTextFontSizeProperty); }
            set { SetValue(LabelTextFontSizeProperty, value); }
        }
        public Color LabelTextColor
        {
            get { return (Color)GetValue(LabelTextColorProperty); }
            set { SetValue(LabelTextColorProperty, value); }
        }
        public Xamarin.Forms.Label ControlLabel
        {
            get { return this.controlLabel; }
        }

        private static void checkedPropertyChanged(Xamarin.Forms.BindableObject bindable, Object oldValue, Object newValue)
        {
            ((CheckBox)bindable).ApplyCheckedState();
        }

        private void tapped()
        {
            // While disabled, a tap does nothing at all: IsChecked is not toggled and the command
            // is not run.
            if (IsCheckBoxEnabled)
            {
                IsChecked = !IsChecked;
                this.setCheckedState(IsChecked);

                // The command runs after the new value is stored, so its handler sees the updated
                // IsChecked; it gets the control itself as parameter and is skipped when
                // CanExecute returns false.
                if ((null != CheckedChangedCommand) && CheckedChangedCommand.CanExecute(this)) CheckedChangedCommand.Execute(this);
            }
        }

        /// <summary>
        /// All four are hidden first, so only the one matching the pair stays visible; for example,
        /// checked and disabled leaves only checkedAndDisabled shown.
        /// </summary>
        private void setCheckedState(Boolean isChecked)
        {
            checkedAndEnabled.IsVisible = false;
            checkedAndDisabled.IsVisible = false;
            uncheckedAndEnabled.IsVisible = false;
            uncheckedAndDisabled.IsVisible = false;

            if (isChecked)
            {
                if (IsCheckBoxEnabled)
                    checkedAndEnabled.IsVisible = true;
                else
                    checkedAndDisabled.IsVisible = true;
            }
            else
            {
                if (IsCheckBoxEnabled)
                    uncheckedAndEnabled.IsVisible = true;
                else
                    uncheckedAndDisabled.IsVisible = true;
            }
        }

        /// <summary>
        /// Reads the current IsChecked and IsCheckBoxEnabled values, so callers can refresh the
        /// look without passing any state in.
        /// </summary>
        public void ApplyCheckedState()
        {
            this.setCheckedState(IsChecked);
        }
    }
}
