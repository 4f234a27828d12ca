/*
 * Holds a responder's name, their upper-cased initial, a System.Drawing colour and a customer
 * flag.
 */
using System.Drawing;
using Xamarin.Forms.Internals;

namespace Pelrevel.Models
{
	[Preserve(AllMembers = true)]
	public class Responder
	{
		public string Name { get; set; }
		public char Initial { get; set; }
		public Color IconColor { get; set; }
		public bool IsCustomer { get; set; }

		public Responder(string name, bool isCustomer)
		{
			Name = name;
			// A null or empty name throws here.
			Initial = char.ToUpper(name[0]);
			IsCustomer = isCustomer;
		}
	}
}
