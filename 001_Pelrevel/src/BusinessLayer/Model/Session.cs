/*
 * Holds a session's public key and identifier, plus a wrapper that stores the whole session as
 * serialized text.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms.Internals;
using SQLiteNetExtensions.Attributes;
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Contracts;
using Newtonsoft.Json;
using SQLiteNetExtensions;
using Xamarin.Essentials;


namespace Pelrevel.BusinessLayer.Model
{
	[Preserve(AllMembers = true)]
	public class Session : BusinessEntityBase
	{
        public string PublicKey { get; set; }
        public string SessionId { get; set; }
	}

	public class SessionWrapper : BusinessEntityBase
	{
		/// <summary>
		/// SQLite-Net Extensions serializes Session into SessionBlobbed on write and rebuilds it on
		/// read, so the pair must stay together.
		/// </summary>
		[TextBlob("SessionBlobbed")]
		public Session Session { get; set;}
        public string SessionBlobbed { get; set; }
	}
}
