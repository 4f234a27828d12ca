/*
 * Wraps an editor and two alternative labels in a reusable view whose appearance is driven by
 * bindable properties. Each property is stored through GetValue/SetValue, and changes are copied
 * onto the named child controls in OnPropertyChanged; the text property also has its own static
 * change callback. The constructor applies the starting enabled and required values, and later
 * changes are handled as they are raised. Whether the plain label or the required label is shown
 * depends only on IsEditorRequired.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomEditorView : ContentView
    {
        /// <summary>
        /// No change callback is registered, so a new label text reaches the child labels only
        /// through the LabelResource branch in OnPropertyChanged.
        /// </summary>
        public static readonly BindableProperty LabelResourceProperty = BindableProperty.Create(
            propertyName: "LabelResource",
            returnType: typeof(string),
            declaringType: typeof(CustomEditorView),
            defaultValue: default(string),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null);

        /// <summary>
        /// The default is written as the double literal 0.0 because BindableProperty.Create rejects
        /// a default value whose type does not match returnType. No shown code reads this value.
        /// </summary>
        public static readonly BindableProperty HeightRequestResourceProperty = BindableProperty.Create(
            propertyName: "HeightRequestResource",
            returnType: typeof(double),
            declaringType: typeof(CustomEditorView),
            defaultValue: 0.0,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null);

        /// <summary>
        /// The property is registered under the name "Text", not "EditorText", so its change
        /// notification arrives with "Text" as the property name, and that is the name the check in
        /// OnPropertyChanged compares against.
        /// </summary>
        public static readonly BindableProperty EditorTextProperty = BindableProperty.Create(
            propertyName: "Text",
            returnType: typeof(string),
            declaringType: typeof(CustomEditorView),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnTextPropertyChanged);

        /// <summary>
        /// The default of true means the editor starts enabled when the constructor copies this
        /// value.
        /// </summary>
        public static readonly BindableProperty IsEditorEnabledProperty = BindableProperty.Create(
            propertyName: "IsEditorEnabled",
            returnType: typeof(bool),
            declaringType: typeof(CustomEditorView),
            defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null);

        public static readonly BindableProperty EditorFontColorProperty = BindableProperty.Create(
            propertyName: "EditorFontColor",
            returnType: typeof(Color),
            declaringType: typeof(CustomEditorView),
            defaultValue: default(Color),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null);

        /// <summary>
        /// Keyboard is a reference type, so the default here is null, and the editor's keyboard is
        /// only replaced once this property changes.
        /// </summary>
        public static readonly BindableProperty EditorKeyboardProperty = BindableProperty.Create(
            propertyName: "EditorKeyboard",
            returnType: typeof(Keyboard),
            declaringType: typeof(CustomEditorView),
            defaultValue: default(Keyboard),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null);

        /// <summary>
        /// The default of false means the plain label is shown and the required label is hidden
        /// after construction.
        /// </summary>
        public static readonly BindableProperty IsEditorRequiredProperty = BindableProperty.Create(
            propertyName: "IsEditorRequired",
            returnType: typeof(bool),
            declaringType: typeof(CustomEditorView),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: null);

        public string LabelResource
        {
            get { return (string)GetValue(LabelResourceProperty); }
            set { SetValue(LabelResourceProperty, value); }
        }

        public double HeightRequestResource
        {
            get { return (double)GetValue(HeightRequestResourceProperty); }
            set { SetValue(HeightRequestResourceProperty, value); }
        }

        public string EditorText
        {
            get { return (string)GetValue(EditorTextProperty); }
            set { SetValue(EditorTextProperty, value); }
        }

        public bool IsEditorEnabled
        {
            get { return (bool)GetValue(IsEditorEnabledProperty); }
            set { SetValue(IsEditorEnabledProperty, value); }
        }

        public Color EditorFontColor
        {
            get { return (Color)GetValue(EditorFontColorProperty); }
            set { SetValue(EditorFontColorProperty, value); }
        }

        public Keyboard EditorKeyboard
        {
            get { return (Keyboard)GetValue(EditorKeyboardProperty); }
            set { SetValue(EditorKeyboardProperty, value); }
        }

        public bool IsEditorRequired
        {
            get { return (bool)GetValue(IsEditorRequiredProperty); }
            set { SetValue(IsEditorRequiredProperty, value); }
        }

        public CustomEditorView()
        {
            InitializeComponent();
            // Bindings declared inside the editor resolve against this control's own properties
            // rather than the page's binding context.
            this.EditorContainer.BindingContext = this;
            // At this point the properties still hold their defaults unless they were set earlier,
            // so later values are applied by OnPropertyChanged.
            this.EditorContainer.IsEnabled = IsEditorEnabled;
            this.LabelContainer.IsVisible = !IsEditorRequired;
            this.RequiredLabelContainer.IsVisible = IsEditorRequired;
        }

        /// <summary>
        /// Each branch checks for a null child because this override can run before
        /// InitializeComponent has assigned the named elements.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (null != LabelContainer && propertyName == LabelResourceProperty.PropertyName)
            {
                // The same text goes to both the plain label and the span, so the label reads the
                // same whichever one is visible.
                LabelContainer.Text = LabelResource;
                FirstSpanContainer.Text = LabelResource;
            }

            // Only LabelContainer is null-checked, yet RequiredLabelContainer is also used, which
            // relies on InitializeComponent assigning both together.
            if (null != LabelContainer && propertyName == IsEditorRequiredProperty.PropertyName)
            {
                // Exactly one label is visible: for example, true shows the required label and
                // hides the plain one.
                this.RequiredLabelContainer.IsVisible = IsEditorRequired;
                this.LabelContainer.IsVisible = !IsEditorRequired;
            }

            if (null != EditorContainer && propertyName == EditorTextProperty.PropertyName)
            {
                // A null EditorText is copied here as null, whereas the static callback skips null
                // values.
                EditorContainer.Text = EditorText;
            }

            if (null != EditorContainer && propertyName == EditorFontColorProperty.PropertyName)
            {
                EditorContainer.TextColor = EditorFontColor;
            }

            if (null != EditorContainer && propertyName == IsEditorEnabledProperty.PropertyName)
            {
                EditorContainer.IsEnabled = IsEditorEnabled;
            }

            if (null != EditorContainer && propertyName == EditorKeyboardProperty.PropertyName)
            {
                EditorContainer.Keyboard = EditorKeyboard;
            }
        }

        /// <summary>
        /// This pushes the value straight into the editor. The editor's own binding is TwoWay, so
        /// typing in the editor writes back to EditorText and on to the page's binding.
        /// </summary>
        public static void OnTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Instances of any other type are ignored.
            var control = bindable as CustomEditorView;

            if (null == control)
                return;

            // A null new value leaves the text already in the editor in place on this path; for
            // example, text "abc" set to null stays "abc" here.
            if (null != newValue)
                control.EditorContainer.Text = newValue.ToString();
        }
    }
}
