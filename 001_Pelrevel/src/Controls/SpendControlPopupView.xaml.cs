/*
 * A spending-limit popup view: its bindable properties carry titles, button texts, commands and
 * limit figures, and each set passes through OnPropertyChanged, which copies the new value into
 * the matching named XAML element. Typed text takes a second path: OnTextChanged hands the new
 * text to OnTextPropertyChanged, which writes it both to NewSpendingLimitContainer and to
 * NewLimitEntered. The operator flag is re-applied on every property change, so it stays in sync
 * whichever property changed.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpendControlPopupView : ContentView
    {
        /// <summary>
        /// Holds the same instance as this once the constructor has run.
        /// </summary>
        SpendControlPopupView spendControlPopupView;

        public SpendControlPopupView()
        {
            // Must come first, because SpendControlPopupViewContainer and the other named elements
            // only exist after the XAML is loaded.
            InitializeComponent();

            // The view is the binding context of its content, so every XAML binding resolves
            // against this class's members, while the page binds this view's own properties.
            SpendControlPopupViewContainer.BindingContext = spendControlPopupView = this;
        }

        #region Propreties  

        /// <summary>
        /// Each wrapper reads and writes its bindable property, so a set from a binding or from
        /// code reaches OnPropertyChanged and updates the element.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public double PopupHeightRequest
        {
            get { return (double)GetValue(PopupHeightRequestProperty); }
            set { SetValue(PopupHeightRequestProperty, value); }
        }

        public bool ConfirmDiscardButtonsVisibility
        {
            get { return (bool)GetValue(ConfirmDiscardButtonsVisibilityProperty); }
            set { SetValue(ConfirmDiscardButtonsVisibilityProperty, value); }
        }

        public string ConfirmButtonText
        {
            get { return (string)GetValue(ConfirmButtonTextProperty); }
            set { SetValue(ConfirmButtonTextProperty, value); }
        }

        public string RejectButtonText
        {
            get { return (string)GetValue(RejectButtonTextProperty); }
            set { SetValue(RejectButtonTextProperty, value); }
        }

        public string CloseButtonText
        {
            get { return (string)GetValue(CloseButtonTextProperty); }
            set { SetValue(CloseButtonTextProperty, value); }
        }

        public ICommand ConfirmCommand
        {
            get { return (ICommand)GetValue(ConfirmCommandProperty); }
            set { SetValue(ConfirmCommandProperty, value); }
        }

        public ICommand RejectCommand
        {
            get { return (ICommand)GetValue(RejectCommandProperty); }
            set { SetValue(RejectCommandProperty, value); }
        }

        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public string CurrentSpent
        {
            get { return (string)GetValue(CurrentSpentProperty); }
            set { SetValue(CurrentSpentProperty, value); }
        }

        public string ExistingLimit
        {
            get { return (string)GetValue(ExistingLimitProperty); }
            set { SetValue(ExistingLimitProperty, value); }
        }

        public string ResetsOn
        {
            get { return (string)GetValue(ResetsOnProperty); }
            set { SetValue(ResetsOnProperty, value); }
        }

        public string NewLimit
        {
            get { return (string)GetValue(NewLimitProperty); }
            set { SetValue(NewLimitProperty, value); }
        }

        /// <summary>
        /// The text typed into NewSpendingLimitContainer. NewLimit instead fills the
        /// NewLimitContainer label.
        /// </summary>
        public string NewLimitEntered
        {
            get { return (string)GetValue(NewLimitEnteredProperty); }
            set { SetValue(NewLimitEnteredProperty, value); }
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Passing this lets the static handler run the same path as a bindable-property change
            // callback.
            OnTextPropertyChanged(this, e.OldTextValue, e.NewTextValue);
        }

        /// <summary>
        /// Has the (bindable, oldValue, newValue) shape of a property-changed callback. oldValue is
        /// not read.
        /// </summary>
        public static void OnTextPropertyChanged(BindableObject bindable,
                                                 Object oldValue, Object newValue)
        {
            SpendControlPopupView splView = bindable as SpendControlPopupView;
            // Any other bindable type is ignored.
            if (splView == null)
                return;
            // A null new value leaves both the entry text and NewLimitEntered unchanged.
            if (newValue != null)
            {
                splView.NewSpendingLimitContainer.Text = newValue.ToString();
                // Setting this runs OnPropertyChanged, which writes the same string to
                // NewSpendingLimitContainer again.
                splView.NewLimitEntered = newValue.ToString();

            }
        }

        public bool IsSetByOperator
        {
            get { return (bool)GetValue(IsSetByOperatorProperty); }
            set { SetValue(IsSetByOperatorProperty, value); }
        }

        #endregion

        /// <summary>
        /// Runs for every property change, including inherited ContentView properties, so each
        /// branch checks the property name.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The base call comes first so the usual change notification is still raised.
            base.OnPropertyChanged(propertyName);
            // The null check skips updates that arrive before InitializeComponent has created the
            // elements.
            if (SpendControlPopupViewContainer != null && propertyName == TitleProperty.PropertyName) { TitleContainer.Text = Title; }
            if (SpendControlPopupViewContainer != null && propertyName == ConfirmButtonTextProperty.PropertyName) { ConfirmButtonContainer.Text = ConfirmButtonText; }
            if (SpendControlPopupViewContainer != null && propertyName == RejectButtonTextProperty.PropertyName) { RejectButtonContainer.Text = RejectButtonText; }
            if (SpendControlPopupViewContainer != null && propertyName == CloseButtonTextProperty.PropertyName) { CloseButtonContainer.Text = CloseButtonText; }
            if (SpendControlPopupViewContainer != null && propertyName == ConfirmCommandProperty.PropertyName) { ConfirmButtonContainer.Command = ConfirmCommand; }
            if (SpendControlPopupViewContainer != null && propertyName == RejectCommandProperty.PropertyName) { RejectButtonContainer.Command = RejectCommand; }
            // The button row and the close button are mutually exclusive: true shows confirm and
            // reject, false shows only close.
            if (SpendControlPopupViewContainer != null && propertyName == ConfirmDiscardButtonsVisibilityProperty.PropertyName) { ConfirmDiscardButtonsGridContainer.IsVisible = ConfirmDiscardButtonsVisibility; CloseButtonStackContainer.IsVisible = !ConfirmDiscardButtonsVisibility; }
            if (SpendControlPopupViewContainer != null && propertyName == CloseCommandProperty.PropertyName) { CloseButtonContainer.Command = CloseCommand; }
            // A "-" limit gets a 15-unit right margin, for example Thickness(0, 5, 15, 0). Any
            // other value gets Thickness(0, 5, 0, 0).
            if (SpendControlPopupViewContainer != null && propertyName == ExistingLimitProperty.PropertyName) { ExistingLimitContainer.Text = ExistingLimit; ExistingLimitContainer.Margin = (ExistingLimit == "-") ? (new Thickness(0, 5, 15, 0)) : (new Thickness(0, 5, 0, 0)); }
            if (SpendControlPopupViewContainer != null && propertyName == CurrentSpentProperty.PropertyName) { CurrentSpentContainer.Text = CurrentSpent; }
            // Only the empty string hides the reset text. Null is not equal to "", so a null
            // ResetsOn leaves the label visible.
            if (SpendControlPopupViewContainer != null && propertyName == ResetsOnProperty.PropertyName) { ResetContainer.Text = ResetsOn; ResetContainer.IsVisible = (ResetsOn != ""); }
            if (SpendControlPopupViewContainer != null && propertyName == NewLimitProperty.PropertyName) { NewLimitContainer.Text = NewLimit; }
            if (SpendControlPopupViewContainer != null && propertyName == NewLimitEnteredProperty.PropertyName) { NewSpendingLimitContainer.Text = NewLimitEntered; }
            // This check does not depend on propertyName, so the operator visibility is applied
            // again after every property change.
            if (SetByOperatorContainer != null && NewLimitContainer != null)
            {
                // When the limit is set by the operator, its label is shown and the new-limit area
                // is hidden. When it is not, the reverse holds.
                SetByOperatorContainer.IsVisible = IsSetByOperator;
                NewLimitStackContainer.IsVisible = !IsSetByOperator;
            }
        }

    }
}
