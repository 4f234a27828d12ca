/*
 * Shows loyalty text in a label and enables or disables a switch container from two two-way
 * bindable properties, copying each value into its child view when that property changes. Toggling
 * the switch passes the new value to a command on the binding context. The button subclass adds
 * horizontal padding by widening its WidthRequest after a layout that followed an outside measure.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomLoyaltyPointSwitchControl : ContentView
    {
        public static readonly BindableProperty LoyaltyTextProperty =
            BindableProperty.Create(nameof(LoyaltyText), typeof(string), typeof(PopupView), null,
                BindingMode.TwoWay);

        public string LoyaltyText
        {
            get { return (string)GetValue(LoyaltyTextProperty); }
            set { SetValue(LoyaltyTextProperty, value); }
        }

        public static readonly BindableProperty LoyaltyEnableProperty =
          BindableProperty.Create(nameof(LoyaltyEnable), typeof(bool), typeof(PopupView), false,
              BindingMode.TwoWay);

        public bool LoyaltyEnable
        {
            get { return (bool)GetValue(LoyaltyEnableProperty); }
            set { SetValue(LoyaltyEnableProperty, value); }
        }

        public CustomLoyaltyPointSwitchControl()
        {
            InitializeComponent();
            // Binds the container's BindingContext to this view's, so a later BindingContext set on
            // this view reaches the container.
            LoyaltiyControlViewContainer.SetBinding(BindableObject.BindingContextProperty,
                new Binding(nameof(BindingContext), source: this));
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The named child fields are null until InitializeComponent runs, so changes raised
            // before that point are skipped.
            if (LoyaltiyControlViewContainer != null && propertyName == LoyaltyTextProperty.PropertyName)
            {
                LoyaltyPointsFormated.Text = LoyaltyText;
            }

            if (LoyaltiyControlViewContainer != null && propertyName == LoyaltyEnableProperty.PropertyName)
            {
                SwitchToggelContainer.IsEnabled = LoyaltyEnable;
            }
        }

        void LoyaltySwitch_Clicked(object sender, ToggledEventArgs e)
        {
            ((ViewModels.BaseAddBoosterViewModel)BindingContext).LoyaltyToggled.Execute(e.Value);
        }
    }

    public class CustomPaddingButton : Xamarin.Forms.Button
    {
        public static BindableProperty PaddingProperty =
            BindableProperty.Create("Padding", typeof(Thickness), typeof(CustomPaddingButton), new Thickness(),
                BindingMode.TwoWay);

        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }


        /// <summary>
        /// Set by a measure pass that the button did not trigger through its own WidthRequest
        /// change.
        /// </summary>
        private bool _measured;
        /// <summary>
        /// True while the layout comes from the button's own WidthRequest change, so that measure
        /// is not counted.
        /// </summary>
        private bool _self;
        /// <summary>
        /// Padding width already added, which is subtracted so repeated layouts don't pile up
        /// padding.
        /// </summary>
        private double _addedWidth;


        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            if (!_self)
            {
                _measured = true;
            }
            
            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            
            if (_measured)
            {
                _measured = false;
                _self = true;
                
                double extraWidth = 0;
                
                if (Padding != null)
                {
                    extraWidth = (Padding.Left + Padding.Right);
                }
                
                // Example: width 100, _addedWidth 0, padding 10+10 gives 120; a later 120 gives
                // 120-20+20, so the width stays 120.
                WidthRequest = width - _addedWidth + extraWidth;
                _addedWidth = extraWidth;
            }
            else
            {
                // A layout with no outside measure clears the flag so the next measure counts
                // again.
                _self = false;
            }
        }
    }
}
