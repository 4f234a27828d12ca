/*
 * Builds a reply for display from a responder, a raw timestamp and the message text.
 */
using pelrevel.mobile.BusinessLayer;
using Xamarin.Forms.Internals;

namespace Pelrevel.Models
{
	/// <summary>
	/// Preserve keeps every member from being removed by the linker, since they may be reached only
	/// through binding.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class Reply
	{
		public Responder Responder { get; set; }
		public string DateAndTime { get; set; }
		public string Message { get; set; }
		public string ShortMessage { get; set; }
		public bool ShowFullMessage { get; set; }

		public Reply(Responder responder, long dateAndTime, string message)
		{
			Responder = responder;
			var time = Helper.DateTimeFromJava(dateAndTime);
			// The text takes the form "<time since> | <short date> - <short time>".
			DateAndTime = "" + Helper.GetTimeSince(time) + " | " + time.ToShortDateString() + " - " + time.ToShortTimeString();
			Message = message;
			// Messages longer than 30 characters are cut to 30 and get "..." added, so a
			// 45-character message becomes 33 characters. A null message throws.
			ShortMessage = message.Length > 30 ? message.Substring(0, 30) + "..." : message;
		}
	}
}
