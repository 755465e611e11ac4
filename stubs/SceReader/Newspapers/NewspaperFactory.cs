// Stand-in for the Microsoft.SceReader framework: the newspapers catalogue, read from <basePath>/titles_BrareVik.com.xml.
//
// Format of titles_BrareVik.com.xml (one <title> per newspaper, one or more <country> in each):
//   <titles>
//     <title cid="0101" name="The Morning Ledger" language="English" rate="9">
//       <country iso="us" name="USA"/>
//     </title>
//   </titles>
// cid: four decimal digits (front end parses it as a number and cuts file names to four characters);
// name: the title; language: language name as shown ("English", "French", ...); rate: integer, higher is more popular;
// iso: lower-case ISO 3166 code (flag file name); name: country name as shown ("USA", "UK", "Germany", ...).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SceReader.Newspapers
{
    public class NewspaperFactory
    {
        private const string TitlesFileName = "titles_BrareVik.com.xml";

        public NdRegistry NdRegistry { get; private set; }

        public void CreateNdRegistry(string basePath)
        {
            var countries = new Dictionary<string, Country>();
            var newspapers = new List<Newspaper>();
            foreach (var title in XDocument.Load(Path.Combine(basePath, TitlesFileName)).Root.Elements("title"))
            {
                var titleCountries = new List<Country>();
                foreach (var country in title.Elements("country"))
                {
                    var iso = (string)country.Attribute("iso");
                    if (!countries.ContainsKey(iso))
                    {
                        countries[iso] = new Country(iso, (string)country.Attribute("name"));
                    }
                    titleCountries.Add(countries[iso]);
                }
                newspapers.Add(new Newspaper((string)title.Attribute("cid"), (string)title.Attribute("name"),
                                             (string)title.Attribute("language"),
                                             int.Parse((string)title.Attribute("rate"), CultureInfo.InvariantCulture),
                                             titleCountries));
            }
            NdRegistry = new NdRegistry(newspapers);
        }

        public IEnumerable<Newspaper> GetAllNewspapers()
        {
            return NdRegistry.GetAll();
        }

        public Newspaper GetIssueByCid(string cid)
        {
            return NdRegistry.GetByCid(cid);
        }

        /// <summary>
        /// Each country with the number of titles published there.
        /// </summary>
        public IEnumerable<KeyValuePair<Country, int>> GetAllCountries()
        {
            return NdRegistry.GetAll().SelectMany(n => n.Countries).GroupBy(c => c)
                             .Select(g => new KeyValuePair<Country, int>(g.Key, g.Count())).ToList();
        }

        /// <summary>
        /// Each language with the number of titles written in it.
        /// </summary>
        public IEnumerable<KeyValuePair<Language, int>> GetAllLanguages()
        {
            return NdRegistry.GetAll().GroupBy(n => n.Language)
                             .Select(g => new KeyValuePair<Language, int>(new Language(g.Key), g.Count())).ToList();
        }
    }
}
