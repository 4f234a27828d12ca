/*
 * A popup view whose title, two labels, two visibility flags and two tap commands are set through
 * bindable properties. Each property keeps its value in the bindable-property store, and
 * OnPropertyChanged copies a changed value onto the matching named element from the XAML. This is
 * how bound values from a view model reach the visible controls. Tap handlers on the issue and
 * setting rows run the bound commands with no parameter.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivitySelectorPopupView : ContentView
    {
        #region Bindable Properties

        /// <summary>
        /// No default value is given, so the title label keeps its XAML text until a value is set.
        /// Two-way mode lets a change flow back to the bound source.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
          nameof(TitleText),
          typeof(string),
          typeof(ActivitySelectorPopupView),
          defaultBindingMode: BindingMode.TwoWay
        );

        public static readonly BindableProperty IssueLabelTextProperty = BindableProperty.Create(nameof(IssueLabelText), typeof(string), typeof(ActivitySelectorPopupView), defaultBindingMode: BindingMode.TwoWay);
        /// <summary>
        /// Both visibility flags default to false. Setting false before any other value does not
        /// count as a change, so it leaves that row's XAML visibility as it is.
        /// </summary>
        public static readonly BindableProperty IssueStackVisibleProperty = BindableProperty.Create(nameof(IssueStackVisible), typeof(bool), typeof(ActivitySelectorPopupView), false, BindingMode.TwoWay);
        public static readonly BindableProperty IssuesCommandProperty = BindableProperty.Create(nameof(IssuesCommand), typeof(ICommand), typeof(ActivitySelectorPopupView), defaultBindingMode: BindingMode.TwoWay);

        public static readonly BindableProperty SettingLabelTextProperty = BindableProperty.Create(nameof(SettingLabelText), typeof(string), typeof(ActivitySelectorPopupView), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty SettingStackVisibleProperty = BindableProperty.Create(nameof(SettingStackVisible), typeof(bool), typeof(ActivitySelectorPopupView), false, BindingMode.TwoWay);
        public static readonly BindableProperty SettingCommandProperty = BindableProperty.Create(nameof(SettingCommand), typeof(ICommand), typeof(ActivitySelectorPopupView), defaultBindingMode: BindingMode.TwoWay);
        #endregion

        #region Properties
        /// <summary>
        /// The wrappers only read and write the bindable store. Pushing values onto the controls
        /// happens in OnPropertyChanged, so a new property needs a branch there as well.
        /// </summary>
        public string TitleText
        {
            get { return (string)GetValue(TitleTextProperty); }
            set { SetValue(TitleTextProperty, value); }
        }

        public string IssueLabelText
        {
            get { return (string)GetValue(IssueLabelTextProperty); }
            set { SetValue(IssueLabelTextProperty, value); }
        }

        public bool IssueStackVisible
        {
            get { return (bool)GetValue(IssueStackVisibleProperty); }
            set { SetValue(IssueStackVisibleProperty, value); }
        }

        public Command IssuesCommand
        {
            get { return (Command)GetValue(IssuesCommandProperty); }
            set { SetValue(IssuesCommandProperty, value); }
        }

        public string SettingLabelText
        {
            get { return (string)GetValue(SettingLabelTextProperty); }
            set { SetValue(SettingLabelTextProperty, value); }
        }

        public bool SettingStackVisible
        {
            get { return (bool)GetValue(SettingStackVisibleProperty); }
            set { SetValue(SettingStackVisibleProperty, value); }
        }

        public Command SettingCommand
        {
            get { return (Command)GetValue(SettingCommandProperty); }
            set { SetValue(SettingCommandProperty, value); }
        }
        #endregion

        /*
         * Constructor
         */
        public ActivitySelectorPopupView()
        {
            // InitializeComponent has to run first, because it creates the named elements such as
            // PopupViewContainer that the next line and OnPropertyChanged use.
            InitializeComponent();
            PopupViewContainer.BindingContext = BindingContext; //fix to use BindingContext returned from ViewModel again
        }

        #region Update Properties
        /// <summary>
        /// This runs for every property change, including those of the base ContentView. Each
        /// branch matches one registered property name, and any other name changes nothing. The
        /// label branches skip the update while their named label field is still null.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // The base call keeps the normal change notification going to bindings and other
            // listeners.
            base.OnPropertyChanged(propertyName);

            if (TitleContainer != null && propertyName == TitleTextProperty.PropertyName)
            {
                TitleContainer.Text = TitleText;
            }

            if (IssueLabelContainer != null && propertyName == IssueLabelTextProperty.PropertyName)
            {
                IssueLabelContainer.Text = IssueLabelText;
            }

            if (SettingLabelContainer != null && propertyName == SettingLabelTextProperty.PropertyName)
            {
                SettingLabelContainer.Text = SettingLabelText;
            }

            // Visibility is copied onto the whole issue row, not only its label, so hiding it
            // hides the row and its tap target.
            if (propertyName == IssueStackVisibleProperty.PropertyName)
            {
                IssueStackContainer.IsVisible = IssueStackVisible;
            }

            if (propertyName == SettingStackVisibleProperty.PropertyName)
            {
                SettingStackContainer.IsVisible = SettingStackVisible;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The issue command runs with a null parameter, so it must not depend on one.
        /// </summary>
        void Issues_Tapped(object sender, EventArgs e)
        {
            IssuesCommand.Execute(null);
        }

        /// <summary>
        /// The setting row works like the issue row, with its own command and a null parameter.
        /// </summary>
        void Settings_Tapped(object sender, EventArgs e)
        {
            SettingCommand.Execute(null);
        }
        #endregion
    }
}
