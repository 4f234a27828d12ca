/*
 * An absolute layout exposing KeyboardHeight as a one-way bindable double, so a binding source can
 * push a height into the view.
 */
namespace Pelrevel.Views
{
	public class KeyboardView : Xamarin.Forms.AbsoluteLayout
	{
		public static readonly Xamarin.Forms.BindableProperty KeyboardHeightProperty =
   Xamarin.Forms.BindableProperty.Create(propertyName: "KeyboardHeight", returnType: typeof(double), declaringType: typeof(KeyboardView), defaultValue: null, defaultBindingMode: Xamarin.Forms.BindingMode.OneWay);
		public double KeyboardHeight
		{
			// Reads from the bindable property store, so values set by bindings and by this setter
			// look the same.
			get { return (double)GetValue(KeyboardHeightProperty); }
			set { SetValue(KeyboardHeightProperty, value); }
		}
		public KeyboardView()
		{
		}
	}
}
