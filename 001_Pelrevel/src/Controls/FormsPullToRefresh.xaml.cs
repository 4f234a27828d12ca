/*
 * A pull-to-refresh container: a pan gesture drags a refresh panel down from above the content,
 * eased and scaled, while the spinner turns in step with the pull. Releasing past the trigger
 * distance sets IsRefreshing and runs RefreshCommand. Changes to IsRefreshing slide the panel in
 * with a looping spin, or slide it out after a delay and stop the spin. OnSizeAllocated computes
 * the trigger distance and deflection ratio that the gesture math uses, so pulls made before a
 * size is allocated use the defaults of 100 and 1.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [ContentProperty("Content")]
    public partial class FormsPullToRefresh : ContentView
    {
        PanGestureRecognizer _panGesture;
        double _refreshLayoutHeight;
        double _layoutWidth;
        static readonly double HALF_PI = Math.PI / 2;
        /// <summary>
        /// The pull distance, in gesture units, at which releasing starts a refresh; it is reset to
        /// half the control's height on each size allocation.
        /// </summary>
        double _refreshTriggerDistance = 100;
        /// <summary>
        /// Multiplies the eased pull to get the panel's translation, so a full pull moves the panel
        /// twice its own height.
        /// </summary>
        double _refreshDeflectionRatio = 1;
        bool _triggerRefreshOnGestureComplete;
        /// <summary>
        /// Set when a gesture starts; a pan that begins while a refresh is running is ignored until
        /// the next Started event.
        /// </summary>
        bool _ignoreGesture;

        /// <summary>
        /// TwoWay, so when a gesture sets IsRefreshing the new value flows back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create("IsRefreshing", typeof(bool), typeof(FormsPullToRefresh), false, BindingMode.TwoWay, propertyChanged: HandleIsRefreshingChanged);

        public static readonly BindableProperty RefreshCommandProperty =
            BindableProperty.Create("RefreshCommand", typeof(ICommand), typeof(FormsPullToRefresh), null, BindingMode.OneWay, null, CommandUpdated);

        public static readonly BindableProperty RefreshContentProperty =
            BindableProperty.Create("RefreshContent", typeof(View), typeof(FormsPullToRefresh), default(View), BindingMode.TwoWay, propertyChanged: ContentChanged);

        public static readonly BindableProperty RefreshTextProperty =
            BindableProperty.Create("RefreshText", typeof(string), typeof(FormsPullToRefresh), null, BindingMode.OneWay, null, RefreshTextPropertyChanged);

        public FormsPullToRefresh()
        {
            InitializeComponent();

            _panGesture = new PanGestureRecognizer();
            _panGesture.PanUpdated += OnPanUpdated;
            this.GestureRecognizers.Add(_panGesture);
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        private static void HandleIsRefreshingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FormsPullToRefresh targetView = bindable as FormsPullToRefresh;

            if (targetView == null)
                return;
            if (newValue == oldValue && newValue != null)
                return;

            if ((bool)newValue)
            {
                // The panel's bounds place it at minus its own height, so translating by that
                // height shows it fully; this takes 1000 ms.
                targetView.PulltoRefreshLayout.TranslateTo(0, targetView._refreshLayoutHeight, 1000, Easing.CubicOut);
                targetView.StartRotation();
            }
            else 
            {
                // This one-shot timer waits a second before sliding the panel back and stopping
                // the spinner; returning false stops it from repeating.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(1000), () =>
                {
                    targetView.PulltoRefreshLayout.TranslateTo(0, 0, 1000, Easing.CubicOut);
                    targetView.StopRotation();
                    return false;
                });
            }
        }

        private static void CommandUpdated(BindableObject bindable, object oldValue, object newValue)
        {
            var target = bindable as FormsPullToRefresh;

            if (target == null)
                return;

            if (newValue is ICommand)
                target.RefreshCommand = (ICommand)newValue;
        }

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        public View RefreshContent
        {
            get { return (View)GetValue(RefreshContentProperty); }
            set { SetValue(RefreshContentProperty, value); }
        }

        static void ContentChanged(BindableObject obj, object oldValue, object newValue)
        {
            var target = obj as FormsPullToRefresh;

            if (target != null)
            {
                // Values that are not a View clear the inner content.
                target.InnerContentView.Content = newValue as View;
            }
        }

        static void RefreshTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var target = bindable as FormsPullToRefresh;

            if (target != null)
                target.PullToRefreshLabel.Text = newValue?.ToString();
        }

        public string RefreshText
        {
            get { return (string)GetValue(RefreshTextProperty); }
            set { SetValue(RefreshTextProperty, value); }
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            HandlePanUpdated(e);
        }

        /// <summary>
        /// Lets other code feed pan events into the same handling as the attached recognizer.
        /// </summary>
        public void OnPanUpdated(PanUpdatedEventArgs e)
        {
            HandlePanUpdated(e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips measuring while the control is detached, leaving the previous distances in
            // place.
            if (Parent == null)
                return;

            _layoutWidth = AbsLayout.Width;
            _refreshLayoutHeight = PulltoRefreshLayout.Height;
            // Example: with a height of 800 and a panel height of 60, the trigger is 400, the
            // deflect distance is 120 and the ratio is 0.3.
            _refreshTriggerDistance = height * 0.5;
            double deflectTriggerDistance = (_refreshLayoutHeight * 2);
            _refreshDeflectionRatio = deflectTriggerDistance / _refreshTriggerDistance;

            // Parks the panel just above the visible area at full width; TranslationY then brings
            // it into view.
            AbsoluteLayout.SetLayoutBounds(PulltoRefreshLayout, new Rectangle(0, -_refreshLayoutHeight, _layoutWidth, _refreshLayoutHeight));

            if (IsRefreshing)
            {
                PulltoRefreshLayout.TranslationY = _refreshLayoutHeight;
            }
            else
            {
                PulltoRefreshLayout.TranslationY = 0;
            }

            AbsoluteLayout.SetLayoutFlags(this.PulltoRefreshLayout, AbsoluteLayoutFlags.None);
        }

        public void HandlePanUpdated(PanUpdatedEventArgs e, GestureStatus status = GestureStatus.Started)
        {
            if (e.StatusType == GestureStatus.Started)
            {
                _triggerRefreshOnGestureComplete = false;
                _ignoreGesture = IsRefreshing;
            }
            else if (_ignoreGesture)
                return;

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Example with a trigger of 400: a TotalY of 200 eases to 400·sin(π/4) ≈
                    // 282.8, moves the panel 282.8·0.3 ≈ 84.9 and turns the spinner about 254.6
                    // degrees. Upward drags clamp to 0.
                    double clampedVerticalGestureDisplacement = Math.Min(Math.Max(0, e.TotalY), _refreshTriggerDistance);
                    double easedOutValue = (easeOutFunc(0, _refreshTriggerDistance, clampedVerticalGestureDisplacement));
                    PulltoRefreshLayout.TranslationY = easedOutValue * _refreshDeflectionRatio;
                    ProgressBar.Rotation = 360f * (easedOutValue / (_refreshTriggerDistance));
                    // Uses the unclamped TotalY, so the last Running update decides whether
                    // releasing refreshes.
                    _triggerRefreshOnGestureComplete = e.TotalY >= _refreshTriggerDistance;
                    break;
                case GestureStatus.Completed:
                    if (_triggerRefreshOnGestureComplete)
                    {
                        // IsRefreshing is set before the command runs so the panel animates in and
                        // the spinner starts; a null command is skipped.
                        this.IsRefreshing = true;
                        this.RefreshCommand?.Execute(this);
                    }
                    else 
                    {
                        // A release short of the trigger snaps the panel back in 500 ms.
                        PulltoRefreshLayout.TranslateTo(0, 0, 500, Easing.CubicOut);
                    }
                    break;
                case GestureStatus.Canceled:
                    PulltoRefreshLayout.TranslateTo(0, 0, 500, Easing.CubicOut);
                    break;

            }
        }

        /// <summary>
        /// A sine ease-out that maps [min, max] onto itself, rising fast at first and flattening
        /// near max. Example: min 0, max 400, val 400 gives 400. An empty range or a value outside
        /// it is returned unchanged.
        /// </summary>
        private double easeOutFunc(double min, double max, double val)
        {
            if (min >= max || val < min || val > max)
                return val;

            double range = max - min;
            double standardisedVal = (val - min) / range;
            double easedOutVal = (min + (Math.Sin(standardisedVal * HALF_PI) * range));

            return easedOutVal;
        }

        void StartRotation()
        {
            // Rotates from 0 to 360 degrees over 750 ms, with 16 ms steps. The repeat callback
            // returns true, so it loops until StopRotation aborts it by the same name.
            var animation = new Animation(v => {
                ProgressBar.Rotation = v;
            }, 0, 360);

            animation.Commit(this, "SpinnerAnimation", 16, 750, null, null, () => {
                return true; 
            });
        }

        void StopRotation()
        {
            this.AbortAnimation("SpinnerAnimation");
        }
    }
}
