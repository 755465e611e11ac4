/*
 * Exposes countries with their counts for binding, split into a fixed set of popular countries and
 * all the others. Initialize must run before Instance is used; it stores the sequence as given.
 * Both properties filter that sequence again on every read and return new collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.SceReader.Data;
using Microsoft.SceReader.Newspapers;

namespace Wpf.ViewModels
{
    public class CountriesVM
    {
        public static CountriesVM Instance { get; private set; }
        private readonly IEnumerable<KeyValuePair<Country, int>> _countries;

        public IEnumerable<KeyValuePair<Country, int>> PopularCountries
        {
            get
            {
                var countries = new ObservableCollection<KeyValuePair<Country, int>>(_countries.Where(n => POPULAR_COUNTRIES.Contains(n.Key.Name)));
                // Entries follow the order of POPULAR_COUNTRIES rather than the input order, and a
                // name missing from the input yields a default pair.
                var finalList = new ObservableCollection<KeyValuePair<Country, int>>
                {
                    countries.Where(n => n.Key.Name == POPULAR_COUNTRIES[0]).FirstOrDefault(),
                    countries.Where(n => n.Key.Name == POPULAR_COUNTRIES[1]).FirstOrDefault(),
                    countries.Where(n => n.Key.Name == POPULAR_COUNTRIES[2]).FirstOrDefault(),
                    countries.Where(n => n.Key.Name == POPULAR_COUNTRIES[3]).FirstOrDefault(),
                    countries.Where(n => n.Key.Name == POPULAR_COUNTRIES[4]).FirstOrDefault(),
                    countries.Where(n => n.Key.Name == POPULAR_COUNTRIES[5]).FirstOrDefault()
                };
                return finalList;
            }
        }

        /// <summary>
        /// Names are matched case-sensitively, so any country whose name is not exactly in
        /// POPULAR_COUNTRIES lands here, sorted by name.
        /// </summary>
        public IEnumerable<KeyValuePair<Country, int>> OtherCountries { get { return new ObservableCollection<KeyValuePair<Country, int>>(_countries.Where(n => !POPULAR_COUNTRIES.Contains(n.Key.Name)).OrderBy(n => n.Key.Name)); } }
        private static readonly string[] POPULAR_COUNTRIES = { "USA", "Canada", "Australia", "UK", "Germany", "Italy" };

        private CountriesVM(IEnumerable<KeyValuePair<Country, int>> countries)

        {
            _countries = countries;
        }

        public static void Initialize(IEnumerable<KeyValuePair<Country, int>> countries)
        {
            Instance = new CountriesVM(countries);
        }
    }
}
