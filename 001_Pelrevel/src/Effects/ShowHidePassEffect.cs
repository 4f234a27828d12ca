using Xamarin.Forms;

namespace Pelrevel.Effects
{
    /// <summary>
    /// This Effect is to hide the native and xamarin functionalities.
    /// Problem: Microsoft claims that Password containing entries will automatically have show/hide icons inside them. But this is not the case.
    /// When adding a Password Type to a Xam Forms Entry, the Xam Forms Entry won't have the Show/hide button.
    /// However, when using a password Entry type with Keyboard.Text, the Xam Forms Entry shows the Show/Hide button.
    /// Cause is that Xam Forms always calls the native Android Edit Field's method "SetSelection".
    /// This method sets the cursor into the Edit Field and the Show/Hide Button disappears.
    /// The idea is to setup a Xam Forms Effect that will hide the show/Hide
    /// </summary>
    class ShowHidePassEffect : RoutingEffect
    {
        /// <summary>
        /// This name must match the group and export name of a platform effect. Otherwise
        /// Xamarin.Forms resolves nothing and the effect has no result.
        /// </summary>
        public ShowHidePassEffect() : base("Xamarin.ShowHidePassEffect")
        {
        }

        public string EntryText { get; set; }
    }
}
