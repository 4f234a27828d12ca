using Xamarin.Forms;

namespace Pelrevel.Controls
{
    /// <summary>
    /// Amount field of a balance transfer: ProgressBalanceTransferView puts back the previous text
    /// when a typed number exceeds MaxValue.
    /// </summary>
    public class BalanceTransferEntry : CustomEntry
    {
        public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(nameof(MaxValue), typeof(double), typeof(BalanceTransferEntry), 0d);
        public static readonly BindableProperty BalanceTypeProperty = BindableProperty.Create(nameof(BalanceType), typeof(string), typeof(BalanceTransferEntry), default(string));

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public string BalanceType
        {
            get { return (string)GetValue(BalanceTypeProperty); }
            set { SetValue(BalanceTypeProperty, value); }
        }
    }
}
