/*
 * Adds to the Xamarin.Forms Editor a bindable boolean, HasRoundedCorner, that XAML or a binding
 * can set; nothing shown here reads the value.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class CustomEditorControl : Editor
    {
 
            /// <summary>
            /// Defaults to false, and the one-way mode means the control never writes the value
            /// back to its binding source.
            /// </summary>
            public static BindableProperty HasRoundedCornerProperty = BindableProperty.Create(
            propertyName: "HasRoundedCorner",
            returnType: typeof(bool),
            declaringType: typeof(CustomEditorControl),
            defaultValue: default(bool),
            defaultBindingMode: BindingMode.OneWay);

        public bool HasRoundedCorner
        {
            get { return (bool)GetValue(HasRoundedCornerProperty); }
            set { SetValue(HasRoundedCornerProperty, value); }
        }
    }
}
