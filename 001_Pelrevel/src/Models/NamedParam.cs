/*
 * A name and value string pair, used in NetworkSettingsOP.namedParams.
 */
namespace Pelrevel.Models
{
    public class NamedParam
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
