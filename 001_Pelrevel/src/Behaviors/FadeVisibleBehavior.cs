using System.ComponentModel;
using Pelrevel.Helpers;
using Xamarin.Forms;

namespace Pelrevel.Behaviors
{
    /// <summary>
    /// Fades the element in whenever it becomes visible: its opacity starts at From and runs to To.
    /// While hidden it waits at From; an element already visible when attached shows at To.
    /// </summary>
    public class FadeVisibleBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty FromProperty = BindableProperty.Create(nameof(From), typeof(double), typeof(FadeVisibleBehavior), 0d);
        public static readonly BindableProperty ToProperty = BindableProperty.Create(nameof(To), typeof(double), typeof(FadeVisibleBehavior), 1d);

        public double From
        {
            get { return (double)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }
        public double To
        {
            get { return (double)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Opacity = bindable.IsVisible ? To : From;
            bindable.PropertyChanged += OnElementPropertyChanged;
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            bindable.PropertyChanged -= OnElementPropertyChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != VisualElement.IsVisibleProperty.PropertyName)
            {
                return;
            }
            var element = (VisualElement)sender;
            ViewExtensions.CancelAnimations(element);
            element.Opacity = From;
            if (element.IsVisible)
            {
                element.FadeTo(To, Constants.FadeLength);
            }
        }
    }
}
