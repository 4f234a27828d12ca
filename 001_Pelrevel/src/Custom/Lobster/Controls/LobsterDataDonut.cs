using Pelrevel.Controls;
using Xamarin.Forms;

namespace Pelrevel.Custom.Lobster.Controls
{
    /// <summary>
    /// The card's data-usage donut: an AnimatedDonutChart whose colours are given as hex strings.
    /// </summary>
    public class LobsterDataDonut : AnimatedDonutChart
    {
        /// <summary>
        /// Progress is the chart's Percentage (0 to 100) under the name the card binds.
        /// </summary>
        public static readonly BindableProperty ProgressProperty = PercentageProperty;

        string _hexFillColour;
        string _hexPaintColour;

        /// <summary>
        /// Colour of the used-data arc.
        /// </summary>
        public string HexFillColour
        {
            get { return _hexFillColour; }
            set { _hexFillColour = value; ValueColor = Color.FromHex(value); }
        }

        /// <summary>
        /// Colour of the ring behind the arc.
        /// </summary>
        public string HexPaintColour
        {
            get { return _hexPaintColour; }
            set { _hexPaintColour = value; DefaultColor = Color.FromHex(value); }
        }
    }
}
