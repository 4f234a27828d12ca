/*
 * Plays a short pulse each time the label's Text changes to a non-null value.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Pelrevel.Controls
{
    public class FadeLabel : Label
    {
        static readonly uint _animationTimeMs = 125;
        static readonly Double _animationScale = 0.50;

        public FadeLabel()
        {
        }
        protected override void OnPropertyChanged([CallerMemberName] string propertyChanged = null)
        {
            base.OnPropertyChanged(propertyChanged);
            if (propertyChanged == "Text")
            {
                if (this.Text != null)
                {
                    ApplyEffect();
                }
            }
        }

        /// <summary>
        /// Shrinks the label to half size over 125 ms, then drops its opacity to 0.5 at once. It
        /// then grows back to full size over 125 ms and fades in to full opacity over another 125
        /// ms, about 375 ms in all.
        /// </summary>
        protected async void ApplyEffect()
        {
            await this.ScaleTo(_animationScale, _animationTimeMs);
            await this.FadeTo(_animationScale, 0);
            await this.ScaleTo(1, _animationTimeMs);
            await this.FadeTo(1, _animationTimeMs);
        }

    }
}
