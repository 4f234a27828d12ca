using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Base of the views FormsCarousel creates from its ItemTemplate.
    /// </summary>
    public class CarouselItemView : ContentView
    {
        /// <summary>
        /// Set by FormsCarousel whenever it lays out its items: true only for the item in the centre.
        /// </summary>
        public bool IsCentreItem { get; set; }
    }
}
