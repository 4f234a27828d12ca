/*
 * Exposes a landing-screen control whose bindable properties are pushed straight onto named child
 * controls built from the XAML: a background image, a top image and logo, a network image, a
 * sign-in button and a description label. Each property pairs a static BindableProperty with a
 * static changed callback that casts the bindable to this view and writes the new value into one
 * child, while the CLR wrapper only calls GetValue or SetValue. Callbacks run only when a value
 * changes, so a property left at its default never touches its child. IsLoading differs from the
 * rest by toggling visibility of two children instead of copying a value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomLandingView : ContentView
    {
        /// <summary>
        /// The string image properties default to an empty string and bind two-way; the callback
        /// named here copies every change into the matching child Image.
        /// </summary>
        public static readonly BindableProperty BackgroundImageProperty =
            BindableProperty.Create("BackgroundImage", typeof(string), typeof(CustomLandingView), string.Empty, BindingMode.TwoWay, propertyChanged: BackgroundImagePropertyChanged);

        public static readonly BindableProperty TopImageProperty =
            BindableProperty.Create("TopImage", typeof(string), typeof(CustomLandingView), string.Empty, BindingMode.TwoWay, propertyChanged: TopImagePropertyChanged);

        public static readonly BindableProperty TopLogoProperty =
           BindableProperty.Create("TopLogo", typeof(string), typeof(CustomLandingView), string.Empty, BindingMode.TwoWay, propertyChanged: TopLogoPropertyChanged);

        public static readonly BindableProperty ButtonTextProperty =
            BindableProperty.Create("ButtonText", typeof(string), typeof(CustomLandingView), string.Empty, BindingMode.TwoWay, propertyChanged: ButtonTextPropertyChanged);

        /// <summary>
        /// Defaults to white, so the button text is white until a different color is bound.
        /// </summary>
        public static readonly BindableProperty ButtonTextColorProperty =
            BindableProperty.Create("ButtonTextColor", typeof(Color), typeof(CustomLandingView), Color.White, BindingMode.TwoWay, propertyChanged: ButtonTextColorPropertyChanged);

        public static readonly BindableProperty ButtonEnableProperty =
            BindableProperty.Create("ButtonEnable", typeof(bool), typeof(CustomLandingView), true, BindingMode.TwoWay, propertyChanged: ButtonEnablePropertyChanged);

        /// <summary>
        /// Unlike the others this has no explicit binding mode and defaults to null, meaning no
        /// command is attached to the button until one is set.
        /// </summary>
        public static readonly BindableProperty ClickCommandProperty =
            BindableProperty.Create("ClickCommand", typeof(Command), typeof(CustomLandingView), null, propertyChanged: ClickCommandPropertyChanged);

        public static readonly BindableProperty NetworkImageProperty =
            BindableProperty.Create("NetworkImage", typeof(string), typeof(CustomLandingView), string.Empty, BindingMode.TwoWay, propertyChanged: NetworkImagePropertyChanged);

        /// <summary>
        /// Defaults to false and binds one way, so the button and description stay visible until a
        /// binding source sets it to true.
        /// </summary>
        public static BindableProperty IsLoadingProperty = BindableProperty.Create("IsLoading", typeof(bool), typeof(CustomLandingView), default(bool), BindingMode.OneWay, propertyChanged: IsLoadingChanged);

        static void BackgroundImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            // The null-conditional call lets a null value through as null rather than throwing; a
            // non-null string becomes an image source through ImageSource's implicit conversion
            // from string.
            customLandingView.imgBackground.Source = newValue?.ToString();
        }

        public string BackgroundImage
        {
            // Because the default is an empty string, reading this before anything is set returns
            // an empty string.
            get { return GetValue(BackgroundImageProperty).ToString(); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        static void TopImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            customLandingView.topBackgroundImage.Source = newValue?.ToString();
        }

        public string TopImage
        {
            get { return GetValue(TopImageProperty).ToString(); }
            set { SetValue(TopImageProperty, value); }
        }

        static void TopLogoPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            customLandingView.topLogo.Source = newValue?.ToString();
        }

        public string TopLogo
        {
            get { return GetValue(TopLogoProperty).ToString(); }
            set { SetValue(TopLogoProperty, value); }
        }

        static void ButtonTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            // The text goes to the sign-in button, the same child whose color, enabled state,
            // command and visibility are driven by the properties below.
            customLandingView.btnSignIn.Text = newValue?.ToString();
        }

        static void ButtonTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            // The value is unboxed as Color, which matches the property's declared type and its
            // white default.
            customLandingView.btnSignIn.TextColor = (Color)newValue;
        }

        static void ButtonEnablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            // Writes straight to the button's IsEnabled; IsLoading changes visibility only and
            // leaves this flag untouched.
            customLandingView.btnSignIn.IsEnabled = (bool)newValue;
        }

        public string ButtonText
        {
            get { return GetValue(ButtonTextProperty).ToString(); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public Color ButtonTextColor
        {
            get => (Color)GetValue(ButtonTextColorProperty);
            set => SetValue(ButtonTextColorProperty, value);
        }

        public bool ButtonEnable
        {
            get => (bool)GetValue(ButtonEnableProperty);
            set => SetValue(ButtonEnableProperty, value);
        }

        public Command ClickCommand
        {
            get => (Command)GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        static void ClickCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            // Once assigned, the sign-in button executes this command when tapped.
            customLandingView.btnSignIn.Command = (Command)newValue;
        }

        static void NetworkImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customLandingView = bindable as CustomLandingView;
            customLandingView.imgNetwork.Source = newValue?.ToString();
        }

        public string NetworkImage
        {
            get { return GetValue(NetworkImageProperty).ToString(); }
            set { SetValue(NetworkImageProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        static void IsLoadingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            CustomLandingView obj = (CustomLandingView)bindable;
            if (obj == null)
                return;

            // The two branches mirror each other: true hides both the sign-in button and the
            // description label, for example while a sign-in request runs, and false shows both
            // again.
            if ((bool)newValue)
            {
                obj.btnSignIn.IsVisible = false;
                obj.lblDesc.IsVisible = false;
            }
            else
            {
                obj.btnSignIn.IsVisible = true;
                obj.lblDesc.IsVisible = true;
            }
        }


        public CustomLandingView()
        {
            // Creates the named children such as imgBackground and btnSignIn that every changed
            // callback above writes into, so it must run before any property value changes.
            InitializeComponent();
        }
    }
}
