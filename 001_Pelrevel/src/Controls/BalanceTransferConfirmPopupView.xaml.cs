/*
 * Shows a confirmation popup for a balance transfer, taking its text and its button commands from
 * bindable properties. Each property setter stores its value through SetValue, which raises
 * OnPropertyChanged with that property's registered name. The override then copies the value onto
 * the matching named control from the XAML, such as a label's Text or a button's Command.
 */
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BalanceTransferConfirmPopupView : ContentView
    {
        /// <summary>
        /// Like the other properties here, it defaults to null and binds two-way unless a binding
        /// sets another mode, so a binding on it can push changes back to its source.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(PopupView), null, BindingMode.TwoWay);
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value);}
        }
        public static readonly BindableProperty MaxAmountValueProperty = BindableProperty.Create(nameof(MaxAmountValue), typeof(string), typeof(PopupView), null, BindingMode.TwoWay);
        public string MaxAmountValue
        {
            get { return (string)GetValue(MaxAmountValueProperty); }
            set { SetValue(MaxAmountValueProperty, value);}
        }
        public static readonly BindableProperty ServiceIdValueProperty = BindableProperty.Create(nameof(ServiceIdValue), typeof(string), typeof(PopupView), null, BindingMode.TwoWay);
        public string ServiceIdValue
        {
            get { return (string)GetValue(ServiceIdValueProperty); }
            set { SetValue(ServiceIdValueProperty, value);}
        }
        /// <summary>
        /// Registered under the name "RemainBalance" rather than the C# property name, so change
        /// notifications and the check in OnPropertyChanged both use "RemainBalance".
        /// </summary>
        public static readonly BindableProperty RemainBalanceValueProperty = BindableProperty.Create("RemainBalance", typeof(string), typeof(PopupView), null, BindingMode.TwoWay);
        public string RemainBalanceValue
        {
            get { return (string)GetValue(RemainBalanceValueProperty); }
            set { SetValue(RemainBalanceValueProperty, value);}
        }
        public static readonly BindableProperty ConfirmButtonTextProperty = BindableProperty.Create(nameof(ConfirmButtonText), typeof(string), typeof(PopupView), null, BindingMode.TwoWay);
        public string ConfirmButtonText
        {
            get { return (string)GetValue(ConfirmButtonTextProperty); }
            set { SetValue(ConfirmButtonTextProperty, value);}
        }
        public static readonly BindableProperty RejectButtonTextProperty = BindableProperty.Create(nameof(RejectButtonText), typeof(string), typeof(PopupView), null, BindingMode.TwoWay);
        public string RejectButtonText
        {
            get { return (string)GetValue(RejectButtonTextProperty); }
            set { SetValue(RejectButtonTextProperty, value);}
        }
        /// <summary>
        /// Assigned to the confirm button's Command in OnPropertyChanged; while it is null, tapping
        /// that button runs no command.
        /// </summary>
        public static readonly BindableProperty ConfirmCommandProperty = BindableProperty.Create(nameof(ConfirmCommand), typeof(ICommand), typeof(PopupView), null, BindingMode.TwoWay);
        public ICommand ConfirmCommand
        {
            get { return (ICommand)GetValue(ConfirmCommandProperty); }
            set { SetValue(ConfirmCommandProperty, value);}
        }
        public static readonly BindableProperty RejectCommandProperty = BindableProperty.Create(nameof(RejectCommand), typeof(ICommand), typeof(PopupView), null, BindingMode.TwoWay);
        public ICommand RejectCommand
        {
            get { return (ICommand)GetValue(RejectCommandProperty); }
            set { SetValue(RejectCommandProperty, value);}
        }
        
        /// <summary>
        /// InitializeComponent must run first, because it assigns PopupViewContainer and the other
        /// named controls that the next line and OnPropertyChanged use.
        /// </summary>
        public BalanceTransferConfirmPopupView()
        {
            InitializeComponent();
            // Hands the view's BindingContext, as it stands at this point, to the container; this
            // is the only place the assignment is made.
            PopupViewContainer.BindingContext = BindingContext;
        }
        /// <summary>
        /// Each property has its own independent check against its registered name. Since the names
        /// differ, at most one branch copies a value per call, and changes to any other property
        /// only reach the base implementation.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Skips all copying while the named controls are not yet assigned, which can happen
            // for changes raised before InitializeComponent completes.
            if(PopupViewContainer != null)
            {
                if(propertyName==TitleProperty.PropertyName)
                {
                    TitleContainer.Text = Title;
                }
                if(propertyName==MaxAmountValueProperty.PropertyName)
                {
                    Amount.Text = MaxAmountValue;
                }
                if(propertyName==ServiceIdValueProperty.PropertyName)
                {
                    ServiceId.Text = ServiceIdValue;
                }
                if(propertyName==RemainBalanceValueProperty.PropertyName)
                {
                    RemainBalance.Text = RemainBalanceValue;
                }
                if(propertyName==ConfirmButtonTextProperty.PropertyName)
                {
                    ConfirmButtonContainer.Text = ConfirmButtonText;
                }
                if(propertyName==RejectButtonTextProperty.PropertyName)
                {
                    RejectButtonContainer.Text = RejectButtonText;
                }
                // Replacing the bound command replaces it on the button too; for example, setting
                // ConfirmCommand to a new command makes the next tap on the confirm button run the
                // new one.
                if(propertyName==ConfirmCommandProperty.PropertyName)
                {
                    ConfirmButtonContainer.Command = ConfirmCommand;
                }
                if(propertyName==RejectCommandProperty.PropertyName)
                {
                    RejectButtonContainer.Command = RejectCommand;
                }
            }
            
        }
    }
}
