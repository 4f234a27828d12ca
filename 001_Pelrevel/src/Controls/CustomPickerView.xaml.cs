/*
 * Wraps a picker and an entry control as one labelled field, forwarding the view's bindable
 * properties to them whenever they change. Setting the items source fills the picker. Setting the
 * selected item pushes it into the picker, shows its text in the entry and disables the picker
 * again. A tap re-enables and focuses the picker so a value can be chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomPickerView : ContentView
    {
        public static readonly BindableProperty LabelResourceProperty =
            BindableProperty.Create(nameof(LabelResource), typeof(string), typeof(CustomPickerView), null, BindingMode.OneWay);
        public string LabelResource
        {
            get { return (string)GetValue(LabelResourceProperty); }
            set { SetValue(LabelResourceProperty, value); }
        }

        public static readonly BindableProperty PickerItemsSourceProperty =
            BindableProperty.Create(nameof(PickerItemsSource), typeof(IList), typeof(CustomPickerView), null, BindingMode.OneWay);
        public IList PickerItemsSource
        {
            get { return (IList)GetValue(PickerItemsSourceProperty); }
            set { SetValue(PickerItemsSourceProperty, value); }
        }

        public static readonly BindableProperty PickerSelectedItemProperty =
                BindableProperty.Create(nameof(PickerSelectedItem), typeof(object), typeof(CustomPickerView), null, BindingMode.OneWay);
        public object PickerSelectedItem
        {
            get { return GetValue(PickerSelectedItemProperty); }
            set { SetValue(PickerSelectedItemProperty, value); }
        }

        public static readonly BindableProperty IsRequiredProperty =
            BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(CustomPickerView), false, BindingMode.OneWay);
        public bool IsRequired
        {
            get { return (bool)GetValue(IsRequiredProperty); }
            set { SetValue(IsRequiredProperty, value); }
        }


        #region CONSTRUCTOR

        public CustomPickerView()
        {
            this.InitializeComponent();

            // Binding the picker to this view instead of the inherited context lets picker
            // bindings in the markup resolve against the properties declared above.
            this.customPicker.BindingContext = this;

            // Animates the picker 1000 units right and 500 down over 500 ms with linear easing.
            this.customPicker.TranslateTo(this.customPicker.TranslationX + 1000, this.customPicker.TranslationY + 500, 500, Easing.Linear);

            // Here IsRequired still holds its default of false; values set later reach the entry
            // through OnPropertyChanged.
            this.EntryControl.IsEntryRequired = this.IsRequired;
        }

        #endregion

        /// <summary>
        /// Named controls are null until InitializeComponent has run, so each block checks for them
        /// before forwarding the changed property.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            if (this.customPicker != null)
            {
                // IsEnabled goes only to the entry; the picker's own enabled state is switched by
                // the tap handler and by selection.
                if (propertyName == VisualElement.IsEnabledProperty.PropertyName)
                {
                    this.EntryControl.IsEntryEnabled = this.IsEnabled;
                }
            }

            if (this.EntryControl != null)
            {
                if (propertyName == IsRequiredProperty.PropertyName)
                {
                    this.EntryControl.IsEntryRequired = this.IsRequired;
                }

                if (propertyName == LabelResourceProperty.PropertyName)
                {
                    this.EntryControl.LabelResource = this.LabelResource;
                }
            }

            if (this.customPicker != null)
            {
                if (propertyName == PickerItemsSourceProperty.PropertyName)
                {
                    this.customPicker.ItemsSource = this.PickerItemsSource;

                }

                if (propertyName == PickerSelectedItemProperty.PropertyName)
                {
                    this.customPicker.SelectedItem = this.PickerSelectedItem;
                    // When the selection is null, the null-conditional sets the entry text to null
                    // rather than throwing.
                    this.EntryControl.EntryText = this.customPicker.SelectedItem?.ToString();

                    // Leaves the picker disabled after each selection until the next tap
                    // re-enables it.
                    this.customPicker.IsEnabled = false;

                }

            }
        }

        private void CustomPicker_Tapped(
            System.Object sender,
            System.EventArgs e)
        {
            // The picker must be enabled before Focus is called.
            this.customPicker.IsEnabled = true;
            this.customPicker.Focus();
        }
    }
}
