/*
 * A view that carries an icon's Source string and Foreground color as bindable properties, with no
 * drawing logic of its own.
 */
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class IconView: View
    {
        /// <summary>
        /// The default is the zero-initialized Color struct rather than a named color.
        /// </summary>
        public static readonly BindableProperty ForegroundProperty = BindableProperty.Create("Foreground", typeof(Color), typeof(IconView), new Color());
        /// <summary>
        /// No default value is given, so Source stays null until it is set or bound.
        /// </summary>
        public static readonly BindableProperty SourceProperty = BindableProperty.Create("Source", typeof(string), typeof(IconView));
        public Color Foreground
        {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }
        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }            

        public IconView()
        {
        }
    }
}
