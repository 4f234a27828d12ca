/*
 * Implements a toggle button as a ContentView whose XAML children (two labels, two image controls
 * with containers, MainGrid and MainPanel) are driven by bindable properties that have separate
 * normal and active (pressed) values. A tap flips IsPressed. The IsPressed change callback
 * repaints the colours and then either swaps or rotates the images, and only after that does the
 * tap run Command and raise Clicked. Other property changes arrive through OnPropertyChanged,
 * which copies each changed value to the matching child. Values tied to one state are copied only
 * when the current state matches, and SetColours or SwitchImages catch up the rest on the next
 * state change. The constructor calls InitializeComponent first because every later step touches
 * the named children.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StateButton : ContentView
    {
        /// <summary>
        /// When false, IsPressed itself still changes and still flows back through its two-way
        /// binding, but IsPressedChanged returns before touching colours or images, so the control
        /// keeps its previous look.
        /// </summary>
        public bool StateChangeEnabled { get; set; } = true;
        /// <summary>
        /// While this is true, OnPropertyChanged skips every per-property update. Any property set
        /// on this control while a pressed state is being applied, up to the start of any rotation, is
        /// not pushed to the children until that property changes again.
        /// </summary>
        private bool _disablePropertyChangedEvent;
        /// <summary>
        /// Raised on every tap with empty EventArgs, after IsPressed has been flipped and Command
        /// has been executed.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// Two-way, so a tap writes the new state back to a bound source. The change callback is an
        /// async lambda: it returns to SetValue once IsPressedChanged reaches its first incomplete
        /// await, so the tap handler continues while an image rotation may still be running.
        /// </summary>
        public static readonly BindableProperty IsPressedProperty = BindableProperty.Create("IsPressed", typeof(bool), typeof(StateButton), false, BindingMode.TwoWay, propertyChanged: async (bindable, oldValue, newValue) => await IsPressedChanged(bindable, newValue));
        public bool IsPressed
        {
            get { return (bool)GetValue(IsPressedProperty); }
            set { SetValue(IsPressedProperty, value); }
        }

        /// <summary>
        /// Normal-state colour for both labels. Setting it while pressed only stores it, and
        /// SetColours applies it on release.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(StateButton), Color.Black, BindingMode.TwoWay);
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
        /// <summary>
        /// Pressed-state counterpart of the inherited BackgroundColor, which is also applied to
        /// MainGrid rather than to the control itself.
        /// </summary>
        public static readonly BindableProperty ActiveBackgroundColorProperty = BindableProperty.Create("ActiveBackgroundColor", typeof(Color), typeof(StateButton), Color.Gray, BindingMode.TwoWay);
        public Color ActiveBackgroundColor
        {
            get { return (Color)GetValue(ActiveBackgroundColorProperty); }
            set { SetValue(ActiveBackgroundColorProperty, value); }
        }
        public static readonly BindableProperty ActiveTextColorProperty = BindableProperty.Create("ActiveTextColor", typeof(Color), typeof(StateButton), Color.Black, BindingMode.TwoWay);
        public Color ActiveTextColor
        {
            get { return (Color)GetValue(ActiveTextColorProperty); }
            set { SetValue(ActiveTextColorProperty, value); }
        }

        /// <summary>
        /// Executed with CommandParameter on each tap after IsPressed has flipped, so a command
        /// reading the bound state sees the new value.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create("Command", typeof(ICommand), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Applied as MainPanel's background colour, while Border (default thickness 1 on every
        /// side) becomes MainPanel's padding.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create("BorderColor", typeof(Color), typeof(StateButton), Color.Black, BindingMode.TwoWay);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
        public static readonly BindableProperty ActiveBorderColorProperty = BindableProperty.Create("ActiveBorderColor", typeof(Color), typeof(StateButton), Color.Black, BindingMode.TwoWay);
        public Color ActiveBorderColor
        {
            get { return (Color)GetValue(ActiveBorderColorProperty); }
            set { SetValue(ActiveBorderColorProperty, value); }
        }

        /// <summary>
        /// Becomes MainGrid's padding. The constructor zeroes the control's own Padding, so this is
        /// the spacing setting that reaches the content.
        /// </summary>
        public static readonly BindableProperty InnerPaddingProperty = BindableProperty.Create("InnerPadding", typeof(Thickness), typeof(StateButton), new Thickness(0), BindingMode.TwoWay);
        public Thickness InnerPadding
        {
            get { return (Thickness)GetValue(InnerPaddingProperty); }
            set { SetValue(InnerPaddingProperty, value); }
        }

        public static readonly BindableProperty BorderProperty = BindableProperty.Create("Border", typeof(Thickness), typeof(StateButton), new Thickness(1), BindingMode.TwoWay);
        public Thickness Border
        {
            get { return (Thickness)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }
        public static readonly BindableProperty LeftTextProperty = BindableProperty.Create("LeftText", typeof(string), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public string LeftText
        {
            get { return (string)GetValue(LeftTextProperty); }
            set { SetValue(LeftTextProperty, value); }
        }
        public static readonly BindableProperty RightTextProperty = BindableProperty.Create("RightText", typeof(string), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public string RightText
        {
            get { return (string)GetValue(RightTextProperty); }
            set { SetValue(RightTextProperty, value); }
        }

        /// <summary>
        /// Sets the horizontal options of both labels together, and any value other than Left or
        /// Right centres them. Because a default value raises no change, Center is never pushed by
        /// OnPropertyChanged: the labels keep their XAML layout until the value changes.
        /// </summary>
        public static readonly BindableProperty TextPositionProperty = BindableProperty.Create("TextPosition", typeof(TextPosition), typeof(StateButton), TextPosition.Center, BindingMode.TwoWay);
        public TextPosition TextPosition
        {
            get { return (TextPosition)GetValue(TextPositionProperty); }
            set { SetValue(TextPositionProperty, value); }
        }
        public static readonly BindableProperty FontAttributesProperty = BindableProperty.Create("FontAttributes", typeof(FontAttributes), typeof(StateButton), FontAttributes.None, BindingMode.TwoWay);
        public FontAttributes FontAttributes
        {
            get { return (FontAttributes)GetValue(FontAttributesProperty); }
            set { SetValue(FontAttributesProperty, value); }
        }
        /// <summary>
        /// The default is computed once, when the static field is initialised, from the platform's
        /// default named size. The FontSizeConverter lets XAML give a named size instead of a
        /// number.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize", typeof(double), typeof(StateButton), Device.GetNamedSize(NamedSize.Default, typeof(StateButton)), BindingMode.TwoWay);
        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        public static readonly BindableProperty FontFamilyProperty = BindableProperty.Create("FontFamily", typeof(string), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }
        /// <summary>
        /// Normal-state left image. Besides being shown when not pressed, it also decides whether
        /// the left image control is rotated when RotateImages is true.
        /// </summary>
        public static readonly BindableProperty LeftImageProperty = BindableProperty.Create("LeftImage", typeof(FileImageSource), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public FileImageSource LeftImage
        {
            get { return (FileImageSource)GetValue(LeftImageProperty); }
            set { SetValue(LeftImageProperty, value); }
        }

        public static readonly BindableProperty RightImageProperty = BindableProperty.Create("RightImage", typeof(FileImageSource), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public FileImageSource RightImage
        {
            get { return (FileImageSource)GetValue(RightImageProperty); }
            set { SetValue(RightImageProperty, value); }
        }
        /// <summary>
        /// Read by SwitchImages and by OnPropertyChanged; when RotateImages is true, SwitchImages
        /// is never reached on a state change, so the active images stay unused.
        /// </summary>
        public static readonly BindableProperty ActiveLeftImageProperty = BindableProperty.Create("ActiveLeftImage", typeof(FileImageSource), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public FileImageSource ActiveLeftImage
        {
            get { return (FileImageSource)GetValue(ActiveLeftImageProperty); }
            set { SetValue(ActiveLeftImageProperty, value); }
        }
        public static readonly BindableProperty ActiveRightImageProperty = BindableProperty.Create("ActiveRightImage", typeof(FileImageSource), typeof(StateButton), defaultBindingMode: BindingMode.TwoWay);
        public FileImageSource ActiveRightImage
        {
            get { return (FileImageSource)GetValue(ActiveRightImageProperty); }
            set { SetValue(ActiveRightImageProperty, value); }
        }
        /// <summary>
        /// Plain property, neither bindable nor watched: a change takes effect at the next
        /// IsPressed change. When true, pressing rotates the normal images instead of swapping in
        /// the active ones.
        /// </summary>
        public bool RotateImages { get; set; }

        public StateButton()
        {
            InitializeComponent();

            // Example: with IsPressed false, a tap sets it to true, which applies the active
            // colours at once; Command.Execute(CommandParameter) then runs, followed by Clicked.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    IsPressed = !IsPressed;

                    Command?.Execute(CommandParameter);
                    Clicked?.Invoke(this, new EventArgs());
                })
            });

            // Zeroes the ContentView padding so that InnerPadding on MainGrid and Border on
            // MainPanel are the only spacing applied in code.
            Padding = 0;
            // Copies the inherited BackgroundColor once, because OnPropertyChanged forwards it
            // only when it changes.
            MainGrid.BackgroundColor = BackgroundColor;
            // Sets the starting look for the current state without animation. If no images are set
            // yet, SwitchImages hides both image containers.
            ApplyPressedValue(IsPressed);
        }

        /// <summary>
        /// Forwards one changed property to the children, and each block tests the property name,
        /// so one call only touches the children tied to that property. The null checks let the
        /// method run without effect while the named children are not yet assigned.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call comes before the early return, so bindings and other listeners are
            // still notified while the flag is set.
            base.OnPropertyChanged(propertyName);
            if (_disablePropertyChangedEvent)
            {
                return;
            }


            //background
            if (MainGrid != null && propertyName == BackgroundColorProperty.PropertyName && !IsPressed)
            {
                MainGrid.BackgroundColor = BackgroundColor;
            }
            //backgroundactive
            if (MainGrid != null && propertyName == ActiveBackgroundColorProperty.PropertyName && IsPressed)
            {
                MainGrid.BackgroundColor = ActiveBackgroundColor;
            }

            //textcolour
            if (LeftLabel != null && propertyName == TextColorProperty.PropertyName && !IsPressed)
            {
                LeftLabel.TextColor = TextColor;
            }
            if (RightLabel != null && propertyName == TextColorProperty.PropertyName && !IsPressed)
            {
                RightLabel.TextColor = TextColor;
            }

            //textcolouractive
            if (LeftLabel != null && propertyName == ActiveTextColorProperty.PropertyName && IsPressed)
            {
                LeftLabel.TextColor = ActiveTextColor;
            }
            if (RightLabel != null && propertyName == ActiveTextColorProperty.PropertyName && IsPressed)
            {
                RightLabel.TextColor = ActiveTextColor;
            }

            //lefttext
            if (LeftLabel != null && propertyName == LeftTextProperty.PropertyName)
            {
                // Text and font settings are shared by both states, so these blocks ignore
                // IsPressed.
                LeftLabel.Text = LeftText;
            }

            //righttext
            if (RightLabel != null && propertyName == RightTextProperty.PropertyName)
            {
                RightLabel.Text = RightText;
            }

            //textpositionleft
            if (LeftLabel != null && propertyName == TextPositionProperty.PropertyName)
            {
                switch (TextPosition)
                {
                    case TextPosition.Left:
                        LeftLabel.HorizontalOptions = LayoutOptions.Start;
                        break;
                    case TextPosition.Right:
                        LeftLabel.HorizontalOptions = LayoutOptions.End;
                        break;
                    default:
                        LeftLabel.HorizontalOptions = LayoutOptions.Center;
                        break;
                }
            }

            //textpositionright
            if (RightLabel != null && propertyName == TextPositionProperty.PropertyName)
            {
                switch (TextPosition)
                {
                    case TextPosition.Left:
                        RightLabel.HorizontalOptions = LayoutOptions.Start;
                        break;
                    case TextPosition.Right:
                        RightLabel.HorizontalOptions = LayoutOptions.End;
                        break;
                    default:
                        RightLabel.HorizontalOptions = LayoutOptions.Center;
                        break;
                }
            }

            //font size
            if (LeftLabel != null && propertyName == FontSizeProperty.PropertyName)
            {
                LeftLabel.FontSize = FontSize;
            }
            if (RightLabel != null && propertyName == FontSizeProperty.PropertyName)
            {
                RightLabel.FontSize = FontSize;
            }

            //font attributes
            if (LeftLabel != null && propertyName == FontAttributesProperty.PropertyName)
            {
                LeftLabel.FontAttributes = FontAttributes;
            }
            if (RightLabel != null && propertyName == FontAttributesProperty.PropertyName)
            {
                RightLabel.FontAttributes = FontAttributes;
            }

            //font family
            if (LeftLabel != null && propertyName == FontFamilyProperty.PropertyName)
            {
                LeftLabel.FontFamily = FontFamily;
            }
            if (RightLabel != null && propertyName == FontFamilyProperty.PropertyName)
            {
                RightLabel.FontFamily = FontFamily;
            }

            //border colour
            if (MainPanel != null && propertyName == BorderColorProperty.PropertyName && !IsPressed)
            {
                MainPanel.BackgroundColor = BorderColor;
            }
            //border
            if (MainPanel != null && propertyName == BorderProperty.PropertyName)
            {
                MainPanel.Padding = Border;
            }
            //border colour active
            if (MainPanel != null && propertyName == ActiveBorderColorProperty.PropertyName && IsPressed)
            {
                MainPanel.BackgroundColor = ActiveBorderColor;
            }

            //image left
            if (LeftImageControlContainer != null && propertyName == LeftImageProperty.PropertyName)
            {
                if (!IsPressed)
                {
                    LeftImageControl.Source = LeftImage;
                }
                LeftImageControlContainer.IsVisible = true;
            }
            //image right
            if (RightImageControlContainer != null && propertyName == RightImageProperty.PropertyName)
            {
                if (!IsPressed)
                {
                    RightImageControl.Source = RightImage;
                }
                RightImageControlContainer.IsVisible = true;
            }
            //image left active
            if (LeftImageControlContainer != null && propertyName == ActiveLeftImageProperty.PropertyName)
            {
                if (IsPressed)
                {
                    LeftImageControl.Source = ActiveLeftImage;
                }
                LeftImageControlContainer.IsVisible = true;
            }
            //image right active
            if (RightImageControlContainer != null && propertyName == ActiveRightImageProperty.PropertyName)
            {
                if (IsPressed)
                {
                    RightImageControl.Source = ActiveRightImage;
                }
                RightImageControlContainer.IsVisible = true;
            }

            //inner padding
            if (MainGrid != null && propertyName == InnerPaddingProperty.PropertyName)
            {
                MainGrid.Padding = this.InnerPadding;
            }
        }

        /// <summary>
        /// Applies all four state colours at once from the current property values, with true
        /// choosing the active set. This is where values that OnPropertyChanged stored but skipped,
        /// because the state did not match, reach the children.
        /// </summary>
        private void SetColours(bool value)
        {
            if (value)
            {
                LeftLabel.TextColor = ActiveTextColor;
                RightLabel.TextColor = ActiveTextColor;
                MainGrid.BackgroundColor = ActiveBackgroundColor;
                MainPanel.BackgroundColor = ActiveBorderColor;
            }
            else
            {
                LeftLabel.TextColor = TextColor;
                RightLabel.TextColor = TextColor;
                MainGrid.BackgroundColor = BackgroundColor;
                MainPanel.BackgroundColor = BorderColor;
            }
        }

        /// <summary>
        /// Animates over 500 ms with spring-out easing. Pressed turns the left image to 90 degrees
        /// and the right to 180, and released turns both back to 0. Only controls whose normal
        /// image is set are animated. With neither set, the task list is empty and Task.WhenAll
        /// completes at once.
        /// </summary>
        private async Task RotateImagesForValueAsync(bool value)
        {
            List<Task> tasks = new List<Task>();
            if (value == true)
            {
                if (LeftImage != null)
                    tasks.Add(LeftImageControl.RotateTo(90, 500, Easing.SpringOut));
                if (RightImage != null)
                    tasks.Add(RightImageControl.RotateTo(180, 500, Easing.SpringOut));
            }
            else
            {
                if (LeftImage != null)
                    tasks.Add(LeftImageControl.RotateTo(0, 500, Easing.SpringOut));
                if (RightImage != null)
                    tasks.Add(RightImageControl.RotateTo(0, 500, Easing.SpringOut));
            }
            await Task.WhenAll(tasks.ToArray());
        }

        /// <summary>
        /// Reaches the same end angles as the animated version, set immediately, for the
        /// constructor path, where no animation is wanted.
        /// </summary>
        private void RotateImagesForValue(bool value)
        {
            if (value == true)
            {
                if (LeftImage != null)
                    LeftImageControl.Rotation = 90;
                if (RightImage != null)
                    RightImageControl.Rotation = 180;
            }
            else
            {
                if (LeftImage != null)
                    LeftImageControl.Rotation = 0;
                if (RightImage != null)
                    RightImageControl.Rotation = 0;
            }
        }

        /// <summary>
        /// An unset image for the target state leaves the control's previous source in place but
        /// hides its container. For example, pressing with ActiveLeftImage null hides the left
        /// image, and releasing shows it again if LeftImage is set.
        /// </summary>
        private void SwitchImages(bool value)
        {
            if (value == true)
            {
                if (this.ActiveLeftImage != null)
                    LeftImageControl.Source = ActiveLeftImage;
                if (this.ActiveRightImage != null)
                    RightImageControl.Source = ActiveRightImage;

                LeftImageControlContainer.IsVisible = ActiveLeftImage != null;
                RightImageControlContainer.IsVisible = ActiveRightImage != null;
            }
            else
            {
                if (this.LeftImage != null)
                    LeftImageControl.Source = LeftImage;
                if (this.RightImage != null)
                    RightImageControl.Source = RightImage;

                LeftImageControlContainer.IsVisible = LeftImage != null;
                RightImageControlContainer.IsVisible = RightImage != null;
            }
        }

        private static async Task IsPressedChanged(BindableObject bindable, object newValue)
        {
            var ctrl = (StateButton)bindable;
            // The new value is read from the callback argument and drives the whole update.
            var value = (bool)newValue;
            //prevent state change if not required
            if (!ctrl.StateChangeEnabled)
            {
                return;
            }
            // Declared outside the try so the task can be awaited after finally has run. Because
            // ApplyPressedValueAsync is an async method, exceptions from its synchronous part are
            // stored in this task and rethrown at the await.
            Task apply;
            try
            {
                // The finally block clears the flag even if applying the state throws. Otherwise all
                // later property updates would be ignored. The flag covers only the synchronous
                // part; any rotation is awaited after it is cleared.
                ctrl._disablePropertyChangedEvent = true;
                apply = ctrl.ApplyPressedValueAsync(value);
            }
            finally
            {
                ctrl._disablePropertyChangedEvent = false;
            }
            // Completes when the rotation, if any, has finished. The tap handler does not wait for
            // this point, since the change callback returns at this await.
            await apply;
        }

        /// <summary>
        /// Used for every state change after construction. The colours are set synchronously, and
        /// with RotateImages the task completes once both animations finish.
        /// </summary>
        private async Task ApplyPressedValueAsync(bool value)
        {
            SetColours(value);
            if (this.RotateImages)
            {
                await RotateImagesForValueAsync(value);
            }
            else
            {
                SwitchImages(value);
            }
        }

        /// <summary>
        /// Synchronous twin of ApplyPressedValueAsync, called only from the constructor so the
        /// starting look is set before the control is shown.
        /// </summary>
        private void ApplyPressedValue(bool value)
        {
            SetColours(value);
            if (this.RotateImages)
            {
                RotateImagesForValue(value);
            }
            else
            {
                SwitchImages(value);
            }
        }
    }
}
