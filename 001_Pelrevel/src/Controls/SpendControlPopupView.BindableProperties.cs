/*
 * Declares the bindable properties of the spend-control popup as static BindableProperty fields,
 * each registered under the name of its matching property with its value type and this class as
 * owner. Most are two-way, so a value changed by the popup is pushed back to the bound source.
 * NewLimitEntered is the exception: it is one-way, defaults to string.Empty rather than null, and
 * runs OnTextPropertyChanged whenever its value changes. String properties default to null,
 * booleans to false and the height to 0.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    public partial class SpendControlPopupView : ContentView
    {
        #region Bindables and Bindable Properties

        // View Title
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        //sets the height of the entire popup  view dynamically 
        public static readonly BindableProperty PopupHeightRequestProperty =
            BindableProperty.Create(nameof(PopupHeightRequest), typeof(double), typeof(SpendControlPopupView), default(double),
                BindingMode.TwoWay);

        // Constraint Confirm/Discard Buttons
        public static readonly BindableProperty ConfirmDiscardButtonsVisibilityProperty =
            BindableProperty.Create(nameof(ConfirmDiscardButtonsVisibility), typeof(bool), typeof(SpendControlPopupView), false,
                BindingMode.TwoWay);

        // Confirm Button Text
        public static readonly BindableProperty ConfirmButtonTextProperty =
            BindableProperty.Create(nameof(ConfirmButtonText), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        // Reject Button Text
        public static readonly BindableProperty RejectButtonTextProperty =
            BindableProperty.Create(nameof(RejectButtonText), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        // Close Button Text
        public static readonly BindableProperty CloseButtonTextProperty =
            BindableProperty.Create(nameof(CloseButtonText), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        // Confirm Button Command
        public static readonly BindableProperty ConfirmCommandProperty =
           BindableProperty.Create(nameof(ConfirmCommand), typeof(ICommand), typeof(SpendControlPopupView), null,
               BindingMode.TwoWay);

        // Reject Button Command
        public static readonly BindableProperty RejectCommandProperty =
           BindableProperty.Create(nameof(RejectCommand), typeof(ICommand), typeof(SpendControlPopupView), null,
               BindingMode.TwoWay);

        // Close Button Command
        public static readonly BindableProperty CloseCommandProperty =
           BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(SpendControlPopupView), null,
               BindingMode.TwoWay);

        /// <summary>
        /// The amount spent so far is kept as a string, not a number, so whatever sets it decides
        /// the formatting; it is null until bound.
        /// </summary>
        public static readonly BindableProperty CurrentSpentProperty =
            BindableProperty.Create(nameof(CurrentSpent), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        /// <summary>
        /// The current limit is also a string, null by default, and two-way like the other display
        /// values.
        /// </summary>
        public static readonly BindableProperty ExistingLimitProperty =
            BindableProperty.Create(nameof(ExistingLimit), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        /// <summary>
        /// Text for when the limit resets; held as a string with no parsing here, so any value the
        /// binding supplies is shown as given.
        /// </summary>
        public static readonly BindableProperty ResetsOnProperty =
            BindableProperty.Create(nameof(ResetsOn), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        /// <summary>
        /// Two-way limit value, kept apart from NewLimitEntered below, which flows only from source
        /// to view and has a change callback.
        /// </summary>
        public static readonly BindableProperty NewLimitProperty =
            BindableProperty.Create(nameof(NewLimit), typeof(string), typeof(SpendControlPopupView), null,
                BindingMode.TwoWay);

        // NewLimitEntered 
        public static readonly BindableProperty NewLimitEnteredProperty =
            BindableProperty.Create(nameof(NewLimitEntered), typeof(string), typeof(SpendControlPopupView),
                string.Empty,
                BindingMode.OneWay,
                propertyChanged: OnTextPropertyChanged);

        // IsSetByOperator 
        public static readonly BindableProperty IsSetByOperatorProperty =
            BindableProperty.Create(nameof(IsSetByOperator), typeof(bool), typeof(SpendControlPopupView),
                false,
                BindingMode.TwoWay);
        #endregion
    }
}
