/*
 * A plain holder for an email address, a mobile number and a password.
 */
namespace Pelrevel.Models
{
    public class DummyLoginModel
    {
        public string Emailaddress { get; set; }
        public string MobileNumber { get; set; }
        public string Password { get; set; }
    }
}
