/*
 * A confirmation popup control that copies its bindable property values into named child controls
 * from the XAML, rather than binding them in markup. Each property is a static BindableProperty
 * wrapped by a CLR property, and the OnPropertyChanged override writes each changed value into the
 * matching label, button or container. The height property also shows or hides the second and
 * third message labels. A loyalty mode swaps the message texts for localized resource strings
 * whenever the loyalty value or the view's visibility changes. InitializeComponent has to run
 * before any named child is touched, which is why every branch checks the container for null.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Pelrevel.ResX;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupView : ContentView
    {
        /// <summary>
        /// Every property below uses OneWay mode and its type's default: null for strings and
        /// commands, 0 for the height and false for the flag. None registers a propertyChanged
        /// callback, so the OnPropertyChanged override is the only path from these values to the
        /// child controls.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(PopupView), default(string),
                                    BindingMode.OneWay);

        public static readonly BindableProperty ConfirmationMessageProperty =
            BindableProperty.Create(nameof(ConfirmationMessage), typeof(string), typeof(PopupView), default(string),
                                    BindingMode.OneWay);

        public static readonly BindableProperty SecondConfirmationMsgProperty =
            BindableProperty.Create(nameof(SecondConfirmationMsg), typeof(string), typeof(PopupView), default(string),
                                    BindingMode.OneWay);

        public static readonly BindableProperty ThirdConfirmationMsgProperty =
            BindableProperty.Create(nameof(ThirdConfirmationMsg), typeof(string), typeof(PopupView), default(string),
                                    BindingMode.OneWay);

        /// <summary>
        /// Besides setting the container's height, this value decides whether the second and third
        /// message labels are visible, using the threshold in OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty PopupHeightRequestProperty =
            BindableProperty.Create(nameof(PopupHeightRequest), typeof(double), typeof(PopupView), default(double),
                                    BindingMode.OneWay);

        public static readonly BindableProperty ConfirmationMessageProperty2 =
            BindableProperty.Create(nameof(ConfirmationMessage2), typeof(string), typeof(PopupView), default(string),
                                                        BindingMode.OneWay);

        public static readonly BindableProperty ConfirmationMessageProperty3 =
            BindableProperty.Create(nameof(ConfirmationMessage3), typeof(string), typeof(PopupView), default(string),
                                        BindingMode.OneWay);

        public static readonly BindableProperty ConfirmButtonTextProperty =
            BindableProperty.Create(nameof(ConfirmButtonText), typeof(string), typeof(PopupView), default(string),
                                    BindingMode.OneWay);

        public static readonly BindableProperty RejectButtonTextProperty =
            BindableProperty.Create(nameof(RejectButtonText), typeof(string), typeof(PopupView), default(string),
                                    BindingMode.OneWay);

        public static readonly BindableProperty ConfirmCommandProperty =
            BindableProperty.Create(nameof(ConfirmCommand), typeof(ICommand), typeof(PopupView), default(ICommand),
                                    BindingMode.OneWay);

        public static readonly BindableProperty RejectCommandProperty =
            BindableProperty.Create(nameof(RejectCommand), typeof(ICommand), typeof(PopupView), default(ICommand),
                                    BindingMode.OneWay);

        /// <summary>
        /// Shown as this text followed by a space and the localized points word, and only while
        /// IsLoyaltyPoint is true.
        /// </summary>
        public static readonly BindableProperty LoyaltyPointProperty =
            BindableProperty.Create(nameof(LoyaltyPoint), typeof(string), typeof(PopupView), default(string),
                                    BindingMode.OneWay);

        /// <summary>
        /// Changing only this flag refreshes nothing by itself. The loyalty texts are applied the
        /// next time LoyaltyPoint or IsVisible changes, so set the flag before those.
        /// </summary>
        public static readonly BindableProperty IsLoyaltyPointProperty =
            BindableProperty.Create(nameof(IsLoyaltyPoint), typeof(bool), typeof(PopupView), default(bool), 
                                    BindingMode.OneWay);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string ConfirmationMessage
        {
            get => (string)GetValue(ConfirmationMessageProperty);
            set => SetValue(ConfirmationMessageProperty, value);
        }

        public string SecondConfirmationMsg
        {
            get => (string)GetValue(SecondConfirmationMsgProperty);
            set => SetValue(SecondConfirmationMsgProperty, value);
        }

        public string ThirdConfirmationMsg
        {
            get => (string)GetValue(ThirdConfirmationMsgProperty);
            set => SetValue(ThirdConfirmationMsgProperty, value);
        }

        public double PopupHeightRequest
        {
            get => (double)GetValue(PopupHeightRequestProperty);
            set => SetValue(PopupHeightRequestProperty, value);
        }

        public string ConfirmationMessage2
        {
            get => (string)GetValue(ConfirmationMessageProperty2);
            set => SetValue(ConfirmationMessageProperty2, value);
        }
       
        public string ConfirmationMessage3
        {
            get => (string)GetValue(ConfirmationMessageProperty3);
            set => SetValue(ConfirmationMessageProperty3, value);
        }

        public string ConfirmButtonText
        {
            get => (string)GetValue(ConfirmButtonTextProperty);
            set => SetValue(ConfirmButtonTextProperty, value);
        }

        public string RejectButtonText
        {
            get => (string)GetValue(RejectButtonTextProperty);
            set => SetValue(RejectButtonTextProperty, value);
        }

        public ICommand ConfirmCommand
        {
            get => (ICommand)GetValue(ConfirmCommandProperty);
            set => SetValue(ConfirmCommandProperty, value);
        }

        public ICommand RejectCommand
        {
            get => (ICommand)GetValue(RejectCommandProperty);
            set => SetValue(RejectCommandProperty, value);
        }

        public string LoyaltyPoint
        {
            get => (string)GetValue(LoyaltyPointProperty);
            set => SetValue(LoyaltyPointProperty, value);
        }

        public bool IsLoyaltyPoint
        {
            get => (bool)GetValue(IsLoyaltyPointProperty);
            set => SetValue(IsLoyaltyPointProperty, value);
        }

        public PopupView()
        {
            InitializeComponent();
            // Runs once and assigns the container the BindingContext that exists when the
            // constructor runs. A later change to this view's context is not copied by this line.
            PopupViewContainer.BindingContext = BindingContext;
        }

        /// <summary>
        /// SetValue raises this override with the changed property's name, and each branch compares
        /// that name against a descriptor's PropertyName. The PopupViewContainer null check skips
        /// changes raised before InitializeComponent has assigned the named fields.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Calling the base first raises PropertyChanged for outside listeners before the child
            // controls are updated.
            base.OnPropertyChanged(propertyName);
            if (PopupViewContainer != null && propertyName == TitleProperty.PropertyName)
            {
                TitleContainer.Text = Title;
            }
            if (PopupViewContainer != null && propertyName == ConfirmationMessageProperty.PropertyName)
            {
                ConfirmationMessageContainer.Text = ConfirmationMessage;
            }
            if (PopupViewContainer != null && propertyName == SecondConfirmationMsgProperty.PropertyName)
            {
                SecondConfirmationMsgContainer.Text = SecondConfirmationMsg;
            }
            if (PopupViewContainer != null && propertyName == ThirdConfirmationMsgProperty.PropertyName)
            {
                ThirdConfirmationMsgContainer.Text = ThirdConfirmationMsg;
            }
            if (PopupViewContainer != null && propertyName == PopupHeightRequestProperty.PropertyName)
            {
                // The height is also the only signal for the loyalty layout. A tall popup means
                // the extra message lines should be shown.
                PopupViewContainer.HeightRequest = PopupHeightRequest;

                //PopupHeightReques is height parameter for Popup. We find that if height request greater than 200, 
                //it indicate loyalty points popup is visible.
                if (PopupHeightRequest > 200)
                {
                    // Strictly greater than 200: for example, 250 shows both labels, while exactly
                    // 200 or the default 0 hides them.
                    SecondConfirmationMsgContainer.IsVisible = true;
                    ThirdConfirmationMsgContainer.IsVisible = true;
                }
                else
                {

                    SecondConfirmationMsgContainer.IsVisible = false;
                    ThirdConfirmationMsgContainer.IsVisible = false;
                }
            }
            if (PopupViewContainer != null && propertyName == ConfirmButtonTextProperty.PropertyName)
            {
                ConfirmButtonContainer.Text = ConfirmButtonText;
            }
            if (PopupViewContainer != null && propertyName == RejectButtonTextProperty.PropertyName)
            {
                RejectButtonContainer.Text = RejectButtonText;
            }
            if (PopupViewContainer != null && propertyName == ConfirmCommandProperty.PropertyName)
            {
                // The command is attached to the button directly, so the button's enabled state
                // follows the command's CanExecute.
                ConfirmButtonContainer.Command = ConfirmCommand;
            }
            if (PopupViewContainer != null && propertyName == RejectCommandProperty.PropertyName)
            {
                RejectButtonContainer.Command = RejectCommand;
            }
            // The literal "IsVisible" is the name of VisualElement's IsVisible property, so
            // showing or hiding the popup re-applies the loyalty or plain texts each time.
            if (PopupViewContainer != null && (propertyName == LoyaltyPointProperty.PropertyName || propertyName == "IsVisible"))
            {
                if (IsLoyaltyPoint)
                {
                    // For example, LoyaltyPoint "120" builds the format string "120 {0}", which
                    // becomes "120 " followed by the Points resource. A null LoyaltyPoint
                    // concatenates to " {0}", giving only a leading space and the points word.
                    SecondConfirmationMsgContainer.Text = string.Format(LoyaltyPoint + " {0}", AppResources.Points);
                    // This overwrites the bound ConfirmationMessage text. A later change to
                    // ConfirmationMessage replaces it again through the earlier branch, even in
                    // loyalty mode.
                    ConfirmationMessageContainer.Text = AppResources.LoyaltyPopUpConfirmationDescr;
                    ThirdConfirmationMsgContainer.IsVisible = true;
                }
                else
                {
                    // Outside loyalty mode, this restores the plain bound texts that an earlier
                    // loyalty pass may have replaced.
                    ConfirmationMessageContainer.Text = ConfirmationMessage;
                    SecondConfirmationMsgContainer.Text = SecondConfirmationMsg;
                    // Both branches make the third label visible, so when this branch runs it
                    // overrides any hiding done by the height branch.
                    ThirdConfirmationMsgContainer.IsVisible = true;
                }
            }
        }
    }
}
