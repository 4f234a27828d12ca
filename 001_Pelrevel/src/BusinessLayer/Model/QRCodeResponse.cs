/*
 * Holds the QR identifier read from the JSON field qrIdentifier.
 */
using Newtonsoft.Json;


namespace Pelrevel.BusinessLayer.Model
{
	public class QRCodeResponse
	{

		[JsonProperty("qrIdentifier")]
		public string QRIdentifierValues { get; set; }
	}

}
