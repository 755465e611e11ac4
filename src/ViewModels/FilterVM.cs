/*
 * Takes one rate-sorted snapshot of every newspaper in the registry and exposes a filtered subset
 * as Newspapers for binding. Each filter or search builds a new collection from that snapshot and
 * assigns it, so bound views learn of the change through the Newspapers property rather than
 * through collection-change events. The country and language filters also move the selection to
 * the first entry, or to -1 when nothing matches. Opening an issue is passed on as a messenger
 * broadcast.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Wpf.ViewModels;
using Microsoft.SceReader;
using Microsoft.SceReader.Messages;
using GalaSoft.MvvmLight.Messaging;

namespace Wpf.ViewModels
{
    public class FilterVM : INotifyPropertyChanged{

        public event PropertyChangedEventHandler PropertyChanged;

        readonly System.Collections.Generic.List<NewspaperVM> _allVms = new System.Collections.Generic.List<NewspaperVM>();
        public FilterVM()
        {
            // Only this constructor reads the registry, so filters never see newspapers added to
            // it later. The highest-rated newspaper comes first.
            _allVms = VMLocator.Instance.NdRegistry.GetAll().OrderByDescending(n => n.Rate).
                                                           Select(newspaper => new NewspaperVM(newspaper.Cid, 
                                                                                               newspaper.Title, 
                                                                                               newspaper.Countries, 
                                                                                               newspaper.Language, 
                                                                                               newspaper.Rate)).ToList();

            // The list starts empty, so nothing is shown until a filter or search runs.
            _newspapers = new ObservableCollection<NewspaperVM>();

            _selectedIndex = 0;
        }

        void SetSelectedToTop()
        {
            if (Newspapers.Count > 0)
            {
                SelectedIndex = 0;
            }
            else
            {
                // -1 marks "no selection" when the filtered list is empty.
                SelectedIndex = -1;
            }    
        }

        private ObservableCollection<NewspaperVM> _newspapers;
        public ObservableCollection<NewspaperVM> Newspapers
        {
            get { return _newspapers; }

            set
            {
                // This is a reference comparison, so only a new collection instance raises
                // PropertyChanged, and every filter method supplies a new one.
                if (_newspapers != value)
                {
                    _newspapers = value;
                    NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => Newspapers);
                }
            }
        }

        private int _selectedIndex;
        private int SelectedIndex
        {
            get { return _selectedIndex; }
            set 
            { 
                // The notification is raised even when the value has not changed.
                _selectedIndex = value;
                NotifyPropertyChangedProvider.NotifyPropertyChanged(this, PropertyChanged, o => SelectedIndex);
            }
        }

        public void FilterByCountryCode(string countryIsoCode)
        {
            // Both codes are lowercased before comparing, so "GB" matches "gb". A newspaper
            // appears once for each of its country entries that matches.
            Newspapers = new ObservableCollection<NewspaperVM>(from n in _allVms
                                                               from c in n.Countries
                                                               where c.IsoCode.ToLower() == countryIsoCode.ToLower()
                                                               orderby n.Rate descending
                                                               select n);
            SetSelectedToTop();
        }

        public void FilterByLanguage(string language)
        {
            // This is a case-insensitive exact match on the whole language string, and the results
            // keep the highest rate first.
            Newspapers = new ObservableCollection<NewspaperVM>(from n in _allVms
                                                               where n.Language.ToLower() == language.ToLower()
                                                               orderby n.Rate descending
                                                               select n);
            SetSelectedToTop();
        }

        public void CreateNewspaperCollectionByInputText(string searchText)
        {
            // A null or empty search clears the list instead of showing every newspaper.
            if (String.IsNullOrEmpty(searchText))
            {
                Newspapers = new ObservableCollection<NewspaperVM>();
                return;
            }

            // Both sides are uppercased for the substring test, so "times" finds "The Times".
            // Unlike the two filters above, this leaves SelectedIndex as it was.
            Newspapers = new ObservableCollection<NewspaperVM>(from n in _allVms
                                                               where n.Title.ToUpper().Contains(searchText.ToUpper()) 
                                                               orderby n.Rate descending
                                                               select n);
        }

        public void OpenSelectedIssue(string issueId)
        {
            // The id is forwarded as given, and the current selection is not consulted.
            Messenger.Default.Send(new OpenIssueMsg(issueId));
        }
    }
}
