/*
 * Slides a stack layout in or out vertically when SlideWindow changes, but only while
 * IsSlideEnabled is true. The motion depends on the page type that Helper.GetParentPage returns.
 * On UsagePage the layout shifts up or down 500 units from its current offset. On IssueChatPage it
 * moves to offset 0 when opening and down 500 when closing. Each animation is queued on the main
 * thread and lasts 500 ms.
 */
using pelrevel.mobile.BusinessLayer;
using Pelrevel.Views;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class SlidingWindow : StackLayout
    {
        public SlidingWindow()
        {
        }

        public static readonly BindableProperty SlideWindowProperty =
            BindableProperty.Create(nameof(SlideWindow), typeof(bool), typeof(SlidingWindow),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                { // property changed.
                    SlidingWindow control = (SlidingWindow)bindable;

                    // With sliding disabled, a SlideWindow change is dropped and is not replayed
                    // when IsSlideEnabled later becomes true.
                    if (control.IsSlideEnabled)
                    {
                        if ((bool)newValue == true)
                        {
                            control.IsVisible = true;
                            if (Helper.GetParentPage(control) is UsagePage)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Relative move: from TranslationY 0 the window ends at -500,
                                    // and a later close brings it back to 0.
                                    control.TranslateTo(control.TranslationX, control.TranslationY - 500, 500, Easing.Linear);
                                });
                            }
                            if (Helper.GetParentPage(control) is IssueChatPage)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Absolute target, so opening here ends at offset 0 whatever
                                    // the start.
                                    control.TranslateTo(control.TranslationX, 0, 500, Easing.Linear);
                                });
                            }
                        }
                        else
                        {
                            if (Helper.GetParentPage(control) is UsagePage)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    control.TranslateTo(control.TranslationX, control.TranslationY + 500, 500, Easing.Linear);
                                });
                                (Helper.GetParentPage(control) as UsagePage).UICloseSlideWindow();
                            }
                            if (Helper.GetParentPage(control) is IssueChatPage)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    control.TranslateTo(control.TranslationX, control.TranslationY + 500, 500, Easing.Linear);
                                });
                            }
                            // Runs synchronously, before the queued slide-down has played.
                            control.IsVisible = false;
                        }
                    }

                }
            );

        /// <summary>
        /// Defaults to false, so a new SlidingWindow ignores SlideWindow until this is set; TwoWay
        /// sends changes made on the control back to the binding source.
        /// </summary>
        public static readonly BindableProperty IsSlideEnabledProperty =
            BindableProperty.Create(nameof(IsSlideEnabled), typeof(bool), typeof(SlidingWindow),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay);

        public bool IsSlideEnabled
        {
            get => (bool)GetValue(IsSlideEnabledProperty);
            set => SetValue(IsSlideEnabledProperty, value);
        }

        public bool SlideWindow
        {
            get => (bool)GetValue(SlideWindowProperty);
            set => SetValue(SlideWindowProperty, value);
        }
    }
}
