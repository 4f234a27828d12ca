using System;
using System.Globalization;
using Pelrevel;
using Pelrevel.Helpers;
using Pelrevel.Models;
using Pelrevel.ResX;
using Xamarin.Forms;

namespace pelrevel.mobile.BusinessLayer
{
    /// <summary>
    /// Shared helpers: logging, amount and balance texts, Java dates, screen geometry and toasts.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The platform log. Taken when Helper is first used, since the app logs before it calls
        /// Init.
        /// </summary>
        public static ILogService Logger { get; private set; } = DependencyService.Get<ILogService>();

        public static void Init()
        {
            Logger = DependencyService.Get<ILogService>();
        }

        private static CultureInfo Culture => DependencyService.Get<IRegionCultureInfo>().GetCurrentCultureInfoBasedOnRegion();

        /// <summary>
        /// Money text with two decimals and the currency symbol in front, e.g. "£1,234.50" or
        /// "-£5.00"; currencySymbolBefore "N" or "false" puts the symbol after the number.
        /// Without a symbol the account's currency is used. Amounts of at least truncationThreshold
        /// are cut to whole units, e.g. 123.45 with 100 gives "£123".
        /// </summary>
        public static string FormatAmount(decimal amount, string currencySymbol = null, string currencySymbolBefore = null, decimal? truncationThreshold = null)
        {
            if (currencySymbol == null)
            {
                var details = BusinessManager.GetPersonalDetails();
                currencySymbol = details.CurrencySymbol;
                currencySymbolBefore = details.CurrencySymbolBefore;
            }
            bool whole = truncationThreshold.HasValue && Math.Abs(amount) >= truncationThreshold.Value;
            string number = (whole ? decimal.Truncate(Math.Abs(amount)) : Math.Abs(amount)).ToString(whole ? "N0" : "N2", Culture);
            bool after = "N".Equals(currencySymbolBefore, StringComparison.OrdinalIgnoreCase) || "false".Equals(currencySymbolBefore, StringComparison.OrdinalIgnoreCase);
            string text = after ? number + currencySymbol : currencySymbol + number;
            return amount < 0 ? "-" + text : text;
        }

        /// <summary>
        /// Balance text by unit system. MONEY as FormatAmount; TIME (seconds) in minutes, or in
        /// seconds below one minute; DATAVOLUME (bytes) in GB, MB or KB with two decimals;
        /// QUANTITY as a whole number. detailed keeps one unit (minutes, MB), so amounts can be
        /// compared and parsed; hidePrecision drops the decimals; hideUnit leaves out symbol or unit.
        /// </summary>
        public static string FormatBalance(decimal value, string unitSystemCd, string currencySymbol, string currencySymbolBefore,
            bool detailed = false, bool hidePrecision = false, bool hideUnit = false)
        {
            string format = hidePrecision ? "N0" : "N2";
            decimal number;
            string unit;
            switch (unitSystemCd)
            {
                case Constants.Money:
                    if (!hideUnit)
                    {
                        return FormatAmount(value, currencySymbol, currencySymbolBefore, hidePrecision ? 0M : (decimal?)null);
                    }
                    number = value;
                    unit = "";
                    break;
                case Constants.Time:
                    format = "N0";
                    if (!detailed && Math.Abs(value) < BalanceItem.SecsInMin)
                    {
                        number = value;
                        unit = number == 1 ? AppResources.Second : AppResources.Seconds;
                    }
                    else
                    {
                        number = value / BalanceItem.SecsInMin;
                        unit = decimal.Truncate(number) == 1 ? AppResources.Minute : AppResources.Minutes;
                    }
                    break;
                case Constants.DataVolume:
                    if (!detailed && Math.Abs(value) >= BalanceItem.Gb)
                    {
                        number = value / BalanceItem.Gb;
                        unit = "GB";
                    }
                    else if (detailed || Math.Abs(value) >= BalanceItem.Mb)
                    {
                        number = value / BalanceItem.Mb;
                        unit = "MB";
                    }
                    else
                    {
                        number = value / BalanceItem.Kb;
                        unit = "KB";
                    }
                    break;
                default:
                    format = "N0";
                    number = value;
                    unit = "";
                    break;
            }
            if (format == "N0")
            {
                number = decimal.Truncate(number);
            }
            string text = number.ToString(format, Culture);
            return hideUnit || unit == "" ? text : text + " " + unit;
        }

        /// <summary>
        /// Amount only, e.g. "£10.00".
        /// </summary>
        public static string GetFormattedCharge(double charge)
        {
            return FormatAmount((decimal)charge);
        }

        /// <summary>
        /// Rental charge with its period (in months, 0 counts as 1), e.g. "£10.00 per month" or
        /// "£10.00 every 5 months"; recurring puts the "Recurring" label in front.
        /// </summary>
        public static string GetFormattedRentalCharge(double charge, int tariffPeriod, bool recurring)
        {
            return (recurring ? AppResources.Recurring + " " : "") + GetFormattedRentalCharge((decimal)charge, tariffPeriod);
        }

        public static string GetFormattedRentalCharge(decimal charge, int tariffPeriod)
        {
            string amount = FormatAmount(charge);
            switch (tariffPeriod)
            {
                case 0:
                case 1:
                    return string.Format(AppResources.RecurringPerMonth, amount);
                case 3:
                    return string.Format(AppResources.RecurringPerQuarter, amount);
                case 6:
                    return string.Format(AppResources.RecurringPerHalf, amount);
                case 12:
                    return string.Format(AppResources.RecurringPerYear, amount);
                default:
                    return string.Format(AppResources.RecurringPerNum, amount, tariffPeriod);
            }
        }

        /// <summary>
        /// Label of a recurring-charge line for a period in months, e.g. "Recurring /month".
        /// </summary>
        public static string GetFormattedPer(int tariffPeriod)
        {
            string per;
            switch (tariffPeriod)
            {
                case 0:
                case 1:
                    per = AppResources.PerMonth;
                    break;
                case 3:
                    per = AppResources.PerQuarter;
                    break;
                case 6:
                    per = AppResources.PerHalf;
                    break;
                case 12:
                    per = AppResources.PerYear;
                    break;
                default:
                    per = "/" + tariffPeriod + " " + AppResources.MonthsInLowerCase;
                    break;
            }
            return AppResources.Recurring + " " + per;
        }

        public static string GetFormattedOneOffCharge(double charge)
        {
            return AppResources.OneOff + " " + FormatAmount((decimal)charge);
        }

        public static string GetFormattedUpfrontCharge(double charge)
        {
            return AppResources.Upfront + " " + FormatAmount((decimal)charge);
        }

        /// <summary>
        /// Java time (milliseconds since 1970) as a clock time without conversion; callers add
        /// the server's UTC offset to the value first.
        /// </summary>
        public static DateTime DateTimeFromJava(long javaMillis)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(javaMillis).DateTime;
        }

        /// <summary>
        /// Java time (milliseconds since 1970, UTC) in the device's time zone.
        /// </summary>
        public static DateTime LocalDateTimeFromJava(long javaMillis)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(javaMillis).LocalDateTime;
        }

        /// <summary>
        /// How long ago a UTC time was, e.g. "5 minutes ago" (the resources hold "{0}").
        /// </summary>
        public static string GetTimeSince(DateTime time)
        {
            TimeSpan since = DateTime.UtcNow - time;
            if (since.TotalMinutes < 1)
            {
                return string.Format(AppResources.SecondsAgo, (int)since.TotalSeconds);
            }
            if (since.TotalHours < 1)
            {
                return string.Format(AppResources.MinutesAgo, (int)since.TotalMinutes);
            }
            if (since.TotalDays < 1)
            {
                return string.Format(AppResources.HoursAgo, (int)since.TotalHours);
            }
            return string.Format(AppResources.DaysAgo, (int)since.TotalDays);
        }

        /// <summary>
        /// A last-attempt time old enough that RefreshManager allows the next refresh.
        /// </summary>
        public static DateTime GetResetDateTime()
        {
            return DateTime.MinValue;
        }

        /// <summary>
        /// Two-letter code of the device language, e.g. "en"; sent with the sign-in credentials.
        /// </summary>
        public static string GetSystemLanguage()
        {
            return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }

        public static double GetDeviceScaledHeight()
        {
            return Device.Info.ScaledScreenSize.Height;
        }

        public static double GetDeviceScaledWidth()
        {
            return Device.Info.ScaledScreenSize.Width;
        }

        /// <summary>
        /// X of a view on its page: the sum of its and its containers' X.
        /// </summary>
        public static double FindX(VisualElement view)
        {
            double x = 0;
            for (var element = view; element != null; element = element.Parent as VisualElement)
            {
                x += element.X;
            }
            return x;
        }

        /// <summary>
        /// Y of a view on its page: the sum of its and its containers' Y.
        /// </summary>
        public static double FindY(VisualElement view)
        {
            double y = 0;
            for (var element = view; element != null; element = element.Parent as VisualElement)
            {
                y += element.Y;
            }
            return y;
        }

        /// <summary>
        /// The nearest page above the element (not the element itself), or null when it is not
        /// on a page yet.
        /// </summary>
        public static Page GetParentPage(this Element element)
        {
            var parent = element.Parent;
            while (parent != null && !(parent is Page))
            {
                parent = parent.Parent;
            }
            return parent as Page;
        }

        /// <summary>
        /// Logo of a card type, e.g. "VISA" gives visa.png.
        /// </summary>
        public static ImageSource GetCardImage(string cardType)
        {
            return ImageSource.FromFile(cardType.ToLowerInvariant() + ".png");
        }

        /// <summary>
        /// Logs one request to or response from a server, e.g. "API Request - Get Token: url".
        /// </summary>
        public static void GenerateAPILog(string title, HttpType httpType, object content, string url)
        {
            Logger.Debug(Constants.LogTag, "API " + httpType + " - " + title + ": " + content + (string.IsNullOrEmpty(url) ? "" : " (" + url + ")"));
        }

        public static void ShowToastMassage(string message)
        {
            DependencyService.Get<IDisplayMessage>().ShowToastMessage(message, pelrevel.mobile.Message.MessageType.Info);
        }
    }
}
