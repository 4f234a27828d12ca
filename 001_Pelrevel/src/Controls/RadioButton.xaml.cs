using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioButton : ContentView
    {
        // property that is exposed so that users of the RadioButton can determine the checked state
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(checkedPropertyChanged));

        // property to prevent allow the radio button to be disabled and switch to the alternative images
        public static readonly BindableProperty IsRadioButtonEnabledProperty = BindableProperty.Create(nameof(IsRadioButtonEnabled), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate(checkedPropertyChanged));

        // property that is exposed so that users of the View can identify when the radio button is checked
        public static readonly BindableProperty CheckedChangedCommandProperty = BindableProperty.Create(nameof(CheckedChangedCommand), typeof(Command), typeof(RadioButton), null, BindingMode.TwoWay);

        // property that is exposed so that the style of the label can be set
        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(RadioButton), null, BindingMode.OneWay, null, null);

        // property that is exposed so that the label Font can be set
        public static readonly BindableProperty LabelTextFontProperty = BindableProperty.Create(nameof(LabelTextFont),
            typeof(Font),
            typeof(CheckBox),
            Font.Default, BindingMode.OneWay);
        
        // property that is exposed so that the label Font Size can be set
        public static readonly BindableProperty LabelTextFontSizeProperty = BindableProperty.Create(nameof(LabelTextFontSize),
            typeof(double),
            typeof(CheckBox),
            10.0, BindingMode.OneWay);

        // property that is exposed so that the label Text Color can be set
        public static readonly BindableProperty LabelTextColorProperty = BindableProperty.Create(nameof(LabelTextColor),
            typeof(Color),
            typeof(CheckBox),
            Color.Default, BindingMode.OneWay);

        // property that is exposed to users of RadioButton
        public static readonly BindableProperty LabelResourceProperty = BindableProperty.Create(nameof(LabelResource), typeof(string), typeof(RadioButton), "", BindingMode.TwoWay,
            null, new BindableProperty.BindingPropertyChangedDelegate((bindable, oldValue, newValue) => {
                // update the label when the text is changed
                ((RadioButton)bindable).controlLabel.Text = newValue?.ToString();
                // Copying the value straight onto the label keeps the text in step even if the
                // label's own binding to LabelResource has been replaced through ControlLabel. A
                // null value gives the label null text.
                return;
            }), null, null);

        /// <summary>
        /// Builds the view, shows the image for the default state (unchecked and not enabled) and
        /// makes the whole row, image and label together, one tap target.
        /// </summary>
        public RadioButton()
        {
            // The named child views only exist after this call, so nothing above may touch them.
            InitializeComponent();
            // Only the label binds to this control; the rest of the view keeps the BindingContext
            // it inherits, so bindings set on the RadioButton from a page still resolve against
            // the page's context.
            controlLabel.BindingContext = this;

            // set the state of the radio button based on the boolean value passed in.
            setCheckedState(this.IsChecked);

            // add the tap gesture to allow the user to toggle the button
            mainContainer.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(tapped) });
        }

        /// <summary>
        /// boolean property that is exposed by the radio button so that it can be bound to something
        /// </summary>
        public bool IsChecked
        {
            // Defaults to false and binds two-way, so a check made by a tap is written back to the
            // bound source.
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// boolean property that is exposed by the radio button so that it can be bound to something
        /// </summary>
        public bool IsRadioButtonEnabled
        {
            get { return (bool)GetValue(IsRadioButtonEnabledProperty); }
            set { SetValue(IsRadioButtonEnabledProperty, value); }
        }

        /// <summary>
        /// string property that is exposed by the radio button so that the text can be bound to it
        /// </summary>
        public string LabelResource
        {
            get { return (string)GetValue(LabelResourceProperty); }
            set { SetValue(LabelResourceProperty, value); }
        }

        /// <summary>
        /// command property is exposed by this control so that it can be bound to
        /// </summary>
        public Command CheckedChangedCommand
        {
            get { return (Command)GetValue(CheckedChangedCommandProperty); }
            set { SetValue(CheckedChangedCommandProperty, value); }
        }

        /// <summary>
        /// property that determines the style of the label
        /// </summary>
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// property that determines the Font of the label
        /// </summary>
        public Font LabelTextFont
        {
            get { return (Font)GetValue(LabelTextFontProperty); }
            set { SetValue(LabelTextFontProperty, value); }
        }

        /// <summary>
        /// property that determines the Font Size of the label
        /// </summary>
        public double LabelTextFontSize
        {
            get { return (double)GetValue(LabelTextFontSizeProperty); }
            set { SetValue(LabelTextFontSizeProperty, value); }
        }

        /// <summary>
        /// property that determines the Text Color of the label
        /// </summary>
        public Color LabelTextColor
        {
            get { return (Color)GetValue(LabelTextColorProperty); }
            set { SetValue(LabelTextColorProperty, value); }
        }

        /// <summary>
        /// read-only property so that users can hook into the label if they need to
        /// </summary>
        public Label ControlLabel
        {
            // This returns the live label itself, so a style, font or colour set on it directly
            // can be overwritten when the matching Label property on this control changes.
            get { return controlLabel; }
        }

        /// <summary>
        /// property changed method for the IsChecked bindable property
        /// this allows the state of the radio button to be changed based on the underlying property
        /// </summary>
        /// <param name="bindable"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        static private void checkedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // convert the object to a RadioButton
            RadioButton btn = (RadioButton)bindable;

            // set the image based on the state as it has changed
            btn.ApplyCheckedState();
        }

        /// <summary>
        /// method to handle the radio button being tapped
        /// </summary>
        private void tapped()
        {
            // A tap on a button that is not enabled does nothing at all: the state is unchanged
            // and the command is not run. Because IsRadioButtonEnabled defaults to false, a new
            // button ignores taps until it is enabled.
            if (IsRadioButtonEnabled)
            {
                // if the current radio button is not checked, check it
                if (this.IsChecked == false)
                {
                    // Tapping never unchecks the button; a checked button stays checked. Clearing
                    // the other buttons in a group is left to whoever binds IsChecked or handles
                    // the command.
                    this.IsChecked = true;
                }

                // update the state to show the new image
                this.setCheckedState(this.IsChecked);

                // fire the command if it has one set
                if (CheckedChangedCommand != null && CheckedChangedCommand.CanExecute(this))
                {
                    // The command runs on every enabled tap, even when the button was already
                    // checked, and it receives this control as its parameter.
                    CheckedChangedCommand.Execute(this);
                }
            }
        }

        /// <summary>
        /// method to display the correct image based on the state of the checked boolean
        /// </summary>
        /// <param name="isChecked"></param>
        private void setCheckedState(bool isChecked)
        {
            // All four images share one 15 by 15 container, so every image is hidden before
            // exactly one is shown; skipping this step would leave two images stacked and visible.
            checkedAndEnabled.IsVisible = false;
            checkedAndDisabled.IsVisible = false;
            uncheckedAndEnabled.IsVisible = false;
            uncheckedAndDisabled.IsVisible = false;

            // The image is picked from both IsChecked and IsRadioButtonEnabled, so a change to
            // either property must come back through here to keep the picture in step.
            if (isChecked == true)
            {
                // set the images to show the checked image
                if (IsRadioButtonEnabled)
                {
                    checkedAndEnabled.IsVisible = true;
                }
                else
                {
                    checkedAndDisabled.IsVisible = true;
                }
            }
            else
            {
                if (IsRadioButtonEnabled)
                {
                    uncheckedAndEnabled.IsVisible = true;
                }
                else
                {
                    uncheckedAndDisabled.IsVisible = true;
                }
            }
        }

        // method to update the image based on the state of the checked property
        public void ApplyCheckedState()
        {
            // Setting either IsChecked or IsRadioButtonEnabled calls this through the shared
            // property-changed handler, so the image follows a value set from code or a binding as
            // well as from a tap.
            this.setCheckedState(this.IsChecked);
        }

    }
}
