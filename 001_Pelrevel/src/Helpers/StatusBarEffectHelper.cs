/*
 * Copies three colour resources and the gradient flag into StatusBarEffect's statics, then
 * attaches a new effect to the page. The statics are set first, so they already hold this page's
 * values when the effect is added.
 */
using Pelrevel.Effects;
using Xamarin.Forms;
using pelrevel.mobile.BusinessLayer;

namespace Pelrevel.Helpers
{
    public static class StatusBarEffectHelper
    {
        public static void SetStatusBarColor(Page context)
        {
            StatusBarEffect.SetBackgroundColor((Color)Application.Current.Resources["CompanyPrimaryColour"]);
            StatusBarEffect.SetGradientStartBackgroundColor((Color)Application.Current.Resources["GradientStartColour"]);
            StatusBarEffect.SetGradientEndBackgroundColor((Color)Application.Current.Resources["GradientEndColour"]);
            // The gradient is on only for an exact, case-sensitive "Y". A null GradientFillYN
            // throws.
            StatusBarEffect.IsGradientEnabled(CoreSettings.Current.GradientFillYN.Equals("Y"));
            context.Effects.Add(new StatusBarEffect());
        }
    }
}
