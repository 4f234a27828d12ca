/*
 * Shows a page title in a tappable header view. The bindable Title is copied into the PageName
 * element whenever it changes, and a tap pops the current modal page off the navigation stack.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelrevel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomTitleView : ContentView
    {
        /// <summary>
        /// Title defaults to null and binds one-way, so the value flows from the binding source
        /// into the view only.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(CustomTitleView), default(string), BindingMode.OneWay);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public CustomTitleView()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // PageName can still be null until InitializeComponent has run, so early Title changes
            // are skipped rather than throwing.
            if (PageName != null && propertyName == TitleProperty.PropertyName)
                PageName.Text = this.Title;
        }

        /// <summary>
        /// Closes the modal page. The returned task is not awaited, so the handler returns before
        /// the pop finishes.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }
    }
}
