/*
 * Wraps an entry and a caption label in a reusable view, exposing bindable properties that a page
 * sets or binds. Each property change reaches the inner controls through the OnPropertyChanged
 * override, which matches the changed property's registered name and copies the value to the
 * matching named element. Entry text has a second path through the OnTextPropertyChanged callback.
 * The constructor applies the enabled and required defaults once, because no change notification
 * fires for values that stay at their defaults.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEntryView : ContentView
    {
        public static readonly BindableProperty LabelResourceProperty =
            BindableProperty.Create(nameof(LabelResource),
                typeof(string),
                typeof(CustomEntryView),
                defaultValue: default(string),
                defaultBindingMode: BindingMode.OneWay);

        public string LabelResource
        {
            get => (string)GetValue(LabelResourceProperty);
            set => SetValue(LabelResourceProperty, value);
        }

        /// <summary>
        /// Registered under the name "Text" rather than nameof(EntryText), so OnPropertyChanged
        /// receives and compares against "Text" for this property. TwoWay is the default mode, so a
        /// binding also takes values set on this property back to its source.
        /// </summary>
        public static readonly BindableProperty EntryTextProperty =
            BindableProperty.Create("Text",
                typeof(string),
                typeof(CustomEntryView),
                string.Empty,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: OnTextPropertyChanged);

        public string EntryText
        {
            get => (string)GetValue(EntryTextProperty);
            set => SetValue(EntryTextProperty, value);
        }

        public static readonly BindableProperty IsEntryEnabledProperty =
            BindableProperty.Create(nameof(IsEntryEnabled),
                typeof(bool),
                typeof(CustomEntryView),
                defaultValue: true,
                defaultBindingMode: BindingMode.OneWay);

        public bool IsEntryEnabled
        {
            get => (bool)GetValue(IsEntryEnabledProperty);
            set => SetValue(IsEntryEnabledProperty, value);
        }

        public static readonly BindableProperty EntryFontColorProperty =
            BindableProperty.Create(nameof(EntryFontColor),
                typeof(Color),
                typeof(CustomEntryView),
                defaultValue: default(Color),
                defaultBindingMode: BindingMode.OneWay);

        public Color EntryFontColor
        {
            get => (Color)GetValue(EntryFontColorProperty);
            set => SetValue(EntryFontColorProperty, value);
        }

        public static readonly BindableProperty EntryKeyboardProperty =
            BindableProperty.Create(nameof(EntryKeyboard),
                typeof(Keyboard),
                typeof(CustomEntryView),
                defaultValue: default(Keyboard),
                defaultBindingMode: BindingMode.OneWay);

        public Keyboard EntryKeyboard
        {
            get => (Keyboard)GetValue(EntryKeyboardProperty);
            set => SetValue(EntryKeyboardProperty, value);
        }

        public static readonly BindableProperty IsEntryRequiredProperty =
            BindableProperty.Create(nameof(IsEntryRequired),
                typeof(bool),
                typeof(CustomEntryView),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay);

        public bool IsEntryRequired
        {
            get => (bool)GetValue(IsEntryRequiredProperty);
            set => SetValue(IsEntryRequiredProperty, value);
        }

        /// <summary>
        /// The named elements exist only after InitializeComponent, so every assignment to them
        /// must follow it.
        /// </summary>
        public CustomEntryView()
        {
            InitializeComponent();

            // Points the entry's own bindings at this view instead of at the inherited page
            // context, so any bindings declared on it resolve against these properties.
            EntryContainer.BindingContext = this;
            // With the defaults this enables the entry (true), shows the plain label and hides the
            // required label (IsEntryRequired false). Later changes are applied in
            // OnPropertyChanged.
            EntryContainer.IsEnabled = IsEntryEnabled;

            LabelContainer.IsVisible = !IsEntryRequired;
            RequiredLabelContainer.IsVisible = IsEntryRequired;
        }

        /// <summary>
        /// The null checks skip updates while the named elements are not yet assigned, such as a
        /// change raised before InitializeComponent has run.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (LabelContainer != null && propertyName == LabelResourceProperty.PropertyName)
            {
                // Both the plain label and the first span get the caption, so the same text is
                // shown whichever label the required flag makes visible.
                LabelContainer.Text = LabelResource;
                FirstSpanContainer.Text = LabelResource;
            }

            // LabelContainer is checked here but RequiredLabelContainer is also written. Both are
            // assigned by the same InitializeComponent call, so once one is non-null the other is
            // set too.
            if (LabelContainer != null && propertyName == IsEntryRequiredProperty.PropertyName)
            {
                RequiredLabelContainer.IsVisible = IsEntryRequired;
                LabelContainer.IsVisible = !IsEntryRequired;
            }

            // Runs in addition to OnTextPropertyChanged for the same change, so a non-null value
            // is written to the entry twice. For null, only this branch writes, setting the entry
            // text to null.
            if (EntryContainer != null && propertyName == EntryTextProperty.PropertyName)
            {
                EntryContainer.Text = EntryText;
            }

            if (EntryContainer != null && propertyName == EntryFontColorProperty.PropertyName)
            {
                EntryContainer.TextColor = EntryFontColor;
            }

            if (EntryContainer != null && propertyName == IsEntryEnabledProperty.PropertyName)
            {
                EntryContainer.IsEnabled = IsEntryEnabled;
            }

            if (EntryContainer != null && propertyName == EntryKeyboardProperty.PropertyName)
            {
                EntryContainer.Keyboard = EntryKeyboard;
            }
        }

        /// <summary>
        /// Static change callback given to EntryTextProperty. It receives the owning view as a
        /// BindableObject.
        /// </summary>
        public static void OnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Returns early when the callback is raised for an object that is not a
            // CustomEntryView.
            if (!(bindable is CustomEntryView control))
                return;

            // A null new value leaves the entry text untouched in this path. Any other value is
            // converted with ToString before assignment.
            if (newValue != null)
            {
                control.EntryContainer.Text = newValue.ToString();
            }
        }
    }
}
