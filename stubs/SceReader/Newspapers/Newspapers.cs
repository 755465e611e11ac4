// Stand-in for the Microsoft.SceReader framework: newspapers, their countries and languages, and the registry that looks them up.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SceReader.Newspapers
{
    /// <summary>
    /// Plain holders for a country, a language and a newspaper, and a registry that copies the
    /// newspaper list once and answers lookups by cid, country ISO code or language name with
    /// linear scans.
    /// </summary>
    public class Country
    {
        public Country(string isoCode, string name)
        {
            IsoCode = isoCode;
            Name = name;
        }

        public string IsoCode { get; }
        public string Name { get; }
    }

    public class Language
    {
        public Language(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class Newspaper
    {
        public Newspaper(string cid, string title, string language, int rate, ICollection<Country> countries)
        {
            Cid = cid;
            Title = title;
            Language = language;
            Rate = rate;
            Countries = countries;
        }

        public string Cid { get; }
        public string Title { get; }
        public ICollection<Country> Countries { get; }
        public string Language { get; }
        public int Rate { get; }
    }

    public class NdRegistry
    {
        private readonly List<Newspaper> _newspapers;

        public NdRegistry(IEnumerable<Newspaper> newspapers)
        {
            _newspapers = newspapers.ToList();
        }

        public IEnumerable<Newspaper> GetAll()
        {
            return _newspapers;
        }

        /// <summary>
        /// Null when no newspaper has this cid.
        /// </summary>
        public Newspaper GetByCid(string cid)
        {
            return _newspapers.FirstOrDefault(n => n.Cid == cid);
        }

        public IEnumerable<Newspaper> SelectByCountry(string countryIsoCode)
        {
            return _newspapers.Where(n => n.Countries.Any(c => c.IsoCode == countryIsoCode));
        }

        public IEnumerable<Newspaper> SelectByLanguage(string language)
        {
            return _newspapers.Where(n => n.Language == language);
        }
    }
}
