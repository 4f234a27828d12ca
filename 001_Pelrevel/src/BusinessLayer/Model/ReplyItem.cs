/*
 * Holds one reply: who responded, a numeric timestamp and the message text, all three set together
 * by the constructor.
 */
using Xamarin.Forms;
using SQLite;
using SQLiteNetExtensions.Attributes;
using Newtonsoft.Json;


namespace Pelrevel.BusinessLayer.Model
{
    [SQLite.Preserve(AllMembers = true)]
    public class ReplyItem
    {
        public ResponderItem responder { get; set; }
        public long dateAndTime { get; set; }
        public string message { get; set; }

        /// <summary>
        /// Stores the arguments as given, with no null or range checks.
        /// </summary>
        public ReplyItem(ResponderItem responder, long dateAndTime, string message)
        {
            this.responder = responder;
            this.dateAndTime = dateAndTime;
            this.message = message;
        }
    }
}
