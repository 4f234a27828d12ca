namespace Pelrevel.Controls
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;
    using pelrevel.mobile.BusinessLayer.Model;
    using Pelrevel.Helpers;
    using Pelrevel.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// This class NetworkParamCell is being used to update network settings in the system.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkParamCell : ContentView
    {
        private NetworkSettingViewModel network;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkParamCell" /> class.
        /// </summary>
        public NetworkParamCell()
        {
            try
            {
                this.InitializeComponent();
                this.network = new NetworkSettingViewModel();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Password_TextChanged Method will be invoked when password text field is being typed.
        /// This method matches the Regular expression as well.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">argument object.</param>
        private void Password_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ParamDef pValue = (sender as View).BindingContext as ParamDef;

                Entry entry = (Entry)(sender as View);
                Grid stack = (Grid)entry.Parent;

                if (!string.IsNullOrEmpty(pValue?.regex))
                {
                    // This checks the bound CurrentValue rather than entry.Text, so it depends on
                    // the two-way binding having already copied the typed text.
                    entry.TextColor = Regex.IsMatch(pValue?.CurrentValue, pValue?.regex, RegexOptions.IgnoreCase)
                        ? Color.Default
                        : (Color)Application.Current.Resources["OverLightCriticalTextColour"];
                }

                // The confirm field is found by position: child 5 of the Grid is the confirm
                // StackLayout (after the label, picker, text, integer and password fields), and
                // child 1 inside it is the confirm entry after its label. Reordering the XAML
                // template breaks these indexes.
                StackLayout confirmStack = (StackLayout)stack.Children.AsEnumerable().ToList()[5];
                Entry conf = (Entry)confirmStack.Children[1];

                // The confirm text turns the critical colour whenever it differs from the
                // password, so typing in either field recolours it.
                if (entry.Text == conf.Text)
                {
                    conf.TextColor = Color.Default;
                }
                else
                {
                    conf.TextColor = (Color)Application.Current.Resources["OverLightCriticalTextColour"];
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Switch_Toggled Method will be invoked when switching between on and off is performed.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">argument object.</param>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                ParamDef action = (sender as View).BindingContext as ParamDef;

                // With no current value, this takes the last reference item whose value equals no
                // enabling key, ignoring case. That is the "off" value of the list.
                if (string.IsNullOrEmpty(action.CurrentValue))
                {
                    foreach (var item in action.ReferenceDataTypeList)
                    {
                        if (!KeyCheck(item.Value))
                        {
                            action.CurrentValue = item.Value;
                        }
                    }
                }

                // This only acts when the stored value disagrees with the new switch state, so
                // toggles that already match the stored value do nothing.
                if (this.KeyCheck(action.CurrentValue.ToLower()) != e.Value)
                {
                    NetworkAction node = (NetworkAction)this.BindingContext;

                    // The save happens here only when the action has no string, date or integer
                    // parameters other than boolean-coded ones.
                    if (node.ParamDefs.Where(x => (x.type.ToLower() == Constants.S || x.type.ToLower() == Constants.D || x.type.ToLower() == Constants.I) && x.referenceDataTypeCode.ToLower() != "boolean").Count() == 0)
                    {
                        // This advances the value cyclically through the list. For [Off, On], Off
                        // becomes On, and On becomes Off because nothing follows it and
                        // DefaultIfEmpty supplies item 0. A value missing from the list also
                        // yields item 0.
                        string previous = action.CurrentValue;
                        action.CurrentValue = action.ReferenceDataTypeList.SkipWhile(x => x.Value != action.CurrentValue).Skip(1).DefaultIfEmpty(action.ReferenceDataTypeList[0]).FirstOrDefault().Value;

                        // Any non-zero result from the update counts as failure.
                        if (this.network.UpdateNeworkSetting(node) != 0)
                        {
                            // On failure the value goes back, and with it the switch (the value
                            // sets IsTrue), so flipping it back does not send the change again.
                            action.CurrentValue = previous;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// KeyCheck Method will check whether the key is present in controllers enabling keys.
        /// </summary>
        /// <param name="currenValue">current value.</param>
        /// <returns>Returns boolean value.</returns>
        private bool KeyCheck(string currenValue)
        {
            // The value must equal one of the comma-separated keys, ignoring case, as in
            // ParamDef.CurrentValue. This returns false when the key list is null.
            return Constants.SwitchUIControlEnablingKeys?.Split(',').Where(x => string.Equals(x.Trim(), currenValue.Trim(), StringComparison.OrdinalIgnoreCase)).Count() > 0 ? true : false;
        }

        /// <summary>
        /// Picker_SelectedIndexChanged Method will get invoked when any item has been selected on the Picker.
        /// </summary>
        /// <param name="sender">active item.</param>
        /// <param name="e">argument object.</param>
        private void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            ParamDef param = (sender as View).BindingContext as ParamDef;

            // A lone boolean-coded parameter is not written from the picker. Every other picker
            // selection copies its value into CurrentValue.
            if (!(((NetworkAction)this.BindingContext)?.ParamDefs?.Count() == 1 && param?.referenceDataTypeCode.ToLower() == "boolean"))
            {
                ReferenceDataTypeList nf = (ReferenceDataTypeList)(sender as Picker).SelectedItem;
                param.CurrentValue = nf.Value;
            }
        }

        /// <summary>
        /// Integer_TextChanged Method will be called when any integer updates has been passed to the entry view.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">argument object.</param>
        private void Integer_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)(sender as View);
            ParamDef pValue = (sender as View).BindingContext as ParamDef;

            entry.Behaviors.Add(new Behaviors.IntegerValidationBehavior());

            // The colour is only checked when the parameter has a pattern. Matching ignores case.
            if (!string.IsNullOrEmpty(pValue?.regex))
            {
                entry.TextColor = Regex.IsMatch(entry.Text, pValue?.regex, RegexOptions.IgnoreCase)
                    ? Color.Default
                    : (Color)Application.Current.Resources["OverLightCriticalTextColour"];
            }
        }

        /// <summary>
        /// Normal_TextChanged Method will be called when any normal text updates has been passed to the entry view.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">argument object.</param>
        private void Normal_TextChanged(object sender, TextChangedEventArgs e)
        {
            Entry entry = (Entry)(sender as View);
            ParamDef pValue = (sender as View).BindingContext as ParamDef;

            if (!string.IsNullOrEmpty(pValue?.regex))
            {
                entry.TextColor = Regex.IsMatch(entry.Text, pValue?.regex, RegexOptions.IgnoreCase)
                    ? Color.Default
                    : (Color)Application.Current.Resources["OverLightCriticalTextColour"];
            }
        }
    }
}
