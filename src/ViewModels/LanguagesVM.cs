/*
 * A singleton view model over language/count pairs, created only by Initialize, and Instance is
 * null until then. PopularLanguages gives the languages in a fixed list of seven names, ordered by
 * count from high to low. OtherLanguages gives the rest, ordered by name.
 */
namespace Wpf.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Microsoft.SceReader.Newspapers;

    public class LanguagesVM
    {
        static readonly string [] POPULAR_LANGUAGES =
            { "English", "French", "German", "Russian", "Italian", "Chinese", "Arabic" };

        static LanguagesVM _instance;

        private readonly IEnumerable<KeyValuePair<Language, int>> _languages;

        public static LanguagesVM Instance
        {
            get { return _instance; }
        }

        public IEnumerable<KeyValuePair<Language, int>> PopularLanguages
        {
            get
            {
                // Names must match exactly, since the array lookup is case-sensitive. Each read
                // builds a new collection.
                return new ObservableCollection<KeyValuePair<Language, int>>(_languages.Where(
                    n => POPULAR_LANGUAGES.Contains(n.Key.Name)).OrderByDescending(
                        n => n.Value));
            }
        }

        public IEnumerable<KeyValuePair<Language, int>> OtherLanguages
        {
            get
            {
                return new ObservableCollection<KeyValuePair<Language, int>>(_languages.Where(
                    n => !POPULAR_LANGUAGES.Contains(n.Key.Name)).OrderBy(
                        n => n.Key.Name));
            }
        }

        LanguagesVM(IEnumerable<KeyValuePair<Language, int>> languages)
        {
            // The sequence is kept as passed, so a lazy query is re-run on every property read.
            this._languages = languages;
        }

        public static void Initialize(IEnumerable<KeyValuePair<Language, int>> languages)
        {
            // A second call replaces the earlier instance.
            _instance = new LanguagesVM(languages);
        }
    }
}
