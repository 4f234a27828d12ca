/*
 * Describes one payment transaction. The date, amount text and icon are computed on every read
 * rather than stored. The date uses the region culture's short date pattern, and the icon is
 * looked up in an embedded XML list of payment codes.
 */
using System;
using System.Net.Http;
using pelrevel.mobile.BusinessLayer.Contracts;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Pelrevel;
using Pelrevel.Helpers;
using Xamarin.Forms;
using SQLiteNetExtensions.Attributes;
using Xamarin.Forms.Internals;
using SQLite;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Pelrevel.BusinessLayer.Model;

namespace pelrevel.mobile.BusinessLayer
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class PaymentItem : BusinessEntityBase
    {
        public long TransDt { get; set; }
        public long TransDtUtcOffset { get; set; }
        public string TransDateConverted
        {
            get
            {
                // The raw date and its offset are summed before conversion. IRegionCultureInfo
                // must have a platform implementation registered with DependencyService.
                return Helper.DateTimeFromJava(TransDt + TransDtUtcOffset).ToString(DependencyService.Get<IRegionCultureInfo>().GetCurrentCultureInfoBasedOnRegion().DateTimeFormat.ShortDatePattern);

            }
        }
        public decimal TransAmount { get; set; }
        public string TransAmountString {
            get
            {
                // Math.Abs drops the sign, so a refund and a payment of the same size show
                // identical text.
                return Helper.FormatAmount(Math.Abs(TransAmount));
            }
        }
        public string PayCode { get; set; }
        /// <summary>
        /// Ignore keeps SQLite from mapping a column for this computed image.
        /// </summary>
        [Ignore]
        public ImageSource Icon
        {
            get
            {
                return GetIconForPayment(PayCode);
            }
        }

        /// <summary>
        /// Each call reopens and deserializes the embedded resource. The first entry whose Code
        /// equals the payment code, compared case-sensitively, supplies the image name. If nothing
        /// matches, the default payment image is returned.
        /// </summary>
        private ImageSource GetIconForPayment(string paymentCode)
        {
            var assembly = typeof(PaymentItem).GetTypeInfo().Assembly;
            PaymentCodeConfig paymentCodeList;
            using (StreamReader streamReader = new System.IO.StreamReader(assembly.GetManifestResourceStream("Pelrevel.PaymentCode.config")))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(PaymentCodeConfig));
                paymentCodeList = (PaymentCodeConfig)serializer.Deserialize(streamReader);

            }

            foreach (PaymentCode pc in paymentCodeList.paymentCodeList) {

                if (pc.Code.Equals(paymentCode))
                {
                    return ImageSource.FromFile(pc.ImageName);
                }
            }

            return ImageSource.FromFile("DefaultPaymentImage.png");

        }
    }
}
