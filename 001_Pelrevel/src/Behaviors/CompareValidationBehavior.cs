using SelfServicePCL;
using Xamarin.Forms;

namespace Pelrevel.Behaviors
{
    /// <summary>
    /// Marks a confirmation entry: its text turns the critical colour while it differs from Text
    /// (the value to match, e.g. bound to the password entry) and returns to the default when equal.
    /// </summary>
    public class CompareValidationBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(CompareValidationBehavior), default(string),
            propertyChanged: (bindable, oldValue, newValue) => ((CompareValidationBehavior)bindable).Validate());

        Entry _entry;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            _entry = bindable;
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnEntryTextChanged;
            _entry = null;
            base.OnDetachingFrom(bindable);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }

        void Validate()
        {
            if (_entry != null)
            {
                _entry.TextColor = _entry.Text == Text ? Color.Default : ColourHelper.OverLightCriticalTextColour;
            }
        }
    }
}
