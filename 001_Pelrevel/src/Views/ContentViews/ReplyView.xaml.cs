/*
 * Shows a responder's initial, icon colour and name in an icon and a label, driven by one bindable
 * Author property. Code that assigns Author directly updates the controls in its setter. Bindings
 * that change the value go through OnPropertyChanged instead.
 */
using Pelrevel.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Pelrevel.Views.ContentViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplyView : ContentView
    {
        /// <summary>
        /// Registered under the name "Author", so its PropertyName matches the CLR property and
        /// OnPropertyChanged receives "Author" when the value changes. The default is null.
        /// </summary>
        public static readonly BindableProperty ResponderProperty =
            BindableProperty.Create(
                "Author",
                typeof(Responder),
                typeof(ReplyView),
                null,
                BindingMode.TwoWay);

        public ReplyView()
        {
            InitializeComponent();            
        }
        public Responder Author
        {
            get { return (Responder)GetValue(ResponderProperty); }
            set
            {
                SetValue(ResponderProperty, value);
                // A null Author leaves the icon and name as they were, as OnPropertyChanged does.
                if (Author == null)
                    return;
                ResponderIcon.CircularResource = Author.Initial.ToString();
                ResponderIcon.CircularFillColour = Author.IconColor;
                NameLabel.Text = Author.Name;
            }
        }

        /// <summary>
        /// A binding sets the value through SetValue without running the Author setter, so this
        /// override is what refreshes the controls in that case.
        /// </summary>
        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // ResponderIcon and NameLabel stay null until InitializeComponent assigns them, so the
            // checks skip updates that arrive before then.
            if (ResponderIcon != null && Author != null && propertyName == ReplyView.ResponderProperty.PropertyName)
            {
                ResponderIcon.CircularResource = Author.Initial.ToString();
                ResponderIcon.CircularFillColour = Author.IconColor;
            }
            if (NameLabel != null && Author != null && propertyName == ReplyView.ResponderProperty.PropertyName)
            {
                NameLabel.Text = Author.Name;
            }
        }
    }
   
}
