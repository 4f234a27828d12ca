namespace Pelrevel
{
    /// <summary>
    /// Class to hold the key name of the messaging center subscriber for identification.
    /// </summary>
    public class MessengerKeys
    {
        /// <summary>
        /// Company name.
        /// </summary>
        public const string CompanyName = "pelrevel";
    }

}
