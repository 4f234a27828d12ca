using System;
using Xamarin.Forms;


namespace Pelrevel.Controls
{
    public class CustomLabel : Label
    {
        public CustomLabel()
        {
            // Underlines only when the setting equals "Y" in any case; any other value, null
            // included, gives no decoration. It is read once, at construction.
            this.TextDecorations = "Y".Equals(CoreSettings.Current.UnderlinedWebLinksYN, StringComparison.InvariantCultureIgnoreCase) ? TextDecorations.Underline : TextDecorations.None;
            
            //add a click listener

            this.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(async () =>
            {
                // Each tap fades to half opacity over 1000 ms, then back over 500 ms; awaiting
                // keeps the fades in order.
                await this.FadeTo(_animationScale, _animationTimeMs*2);
                await this.FadeTo(1, _animationTimeMs);
            }) });
        }
        static readonly uint _animationTimeMs = 500;
        static readonly double _animationScale = .5;
    }
}
