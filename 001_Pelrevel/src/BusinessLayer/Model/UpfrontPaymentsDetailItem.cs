/*
 * Holds one upfront payment record (billing agreement, expiry, card identifier and amount) as
 * plain settable properties with no logic.
 */
using SQLiteNetExtensions.Attributes;
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Pelrevel.BusinessLayer.Model
{
	[Preserve(AllMembers = true)]
		public class UpfrontPaymentsDetailItem
	{
		#region public properties
		public string billingAgreementId { get; set; }
		/// <summary>
		/// The expiry stays a string; nothing here parses it.
		/// </summary>
		public string expiryDt { get; set;  }
		public string cardUid { get; set; }
		public double paymentAmount { get; set; }
		#endregion





	}
}
