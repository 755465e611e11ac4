/*
 * Message object that carries the name of a selected country.
 */
namespace Wpf.ImageWall
{
    public class CountrySelectedMsg
    {
        public string Country { get; set; }
        public CountrySelectedMsg (string country)
        {
            Country = country;
        }
    }
}
