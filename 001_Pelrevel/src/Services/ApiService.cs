/*
 * Checks a login against one fixed set of email, mobile number and password values and, on a
 * match, records those values in Application.Current.Properties; no request is sent.
 */
using Pelrevel.Models;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Pelrevel.Services
{
    public class ApiService
    {
        //Mock with Dummy Values:

        public ApiService()
        {
        }

        public bool Login(DummyLoginModel dummyloginobject)
        {
            string validatedUsername = dummyloginobject.Emailaddress;
            string validatedPassword = dummyloginobject.Password;
            string validatedMobileNumber = dummyloginobject.MobileNumber;

            // All three values must match exactly; any mismatch returns false and leaves the
            // stored properties unchanged.
            if (validatedUsername == "demo.user@example.com" && validatedMobileNumber == "555010" && validatedPassword == "PASSWORD_PLACEHOLDER")
            {
                Application.Current.Properties["emailaddress"] = "demo.user@example.com";
                Application.Current.Properties["mobilenumber"] = "555010";
                Application.Current.Properties["password"] = "PASSWORD_PLACEHOLDER";
                return true;
            }
            else
            {
                return false;
            }

        }
    }
}
