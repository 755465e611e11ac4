/*
 * Lists countries as one-shot picks: choosing an entry broadcasts its ISO code through the
 * MvvmLight messenger and then clears the selection, so no item stays highlighted and the same
 * country can be chosen again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.SceReader.Newspapers;

namespace Wpf.ImageWall  
{
    public partial class CountriesList 
    {
        #region Dependency Properties
        private static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(CountriesList),
            new PropertyMetadata(null));
        #endregion

        #region Properties
        public string Title
        {
            private get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }
        #endregion

        
        #region Constructors

        public CountriesList()
        {
            InitializeComponent();
        }
        #endregion

        /// <summary>
        /// True only between the code's own reset of SelectedIndex and the SelectionChanged call
        /// that this reset causes.
        /// </summary>
        private bool _itemSelectionFromCode;


        #region Handlers
        private void _countries_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!_itemSelectionFromCode)
            {
                var country = ((KeyValuePair<Country, int>) e.AddedItems[0]).Key;
                Messenger.Default.Send(new CountrySelectedMsg(country.IsoCode));
                // Clearing the selection re-enters this handler with no added item; setting the
                // flag first makes that call skip the send and just reset the flag.
                _itemSelectionFromCode = true;
                _countries.SelectedIndex = -1;
            }
            else
                _itemSelectionFromCode = false;
        }
        #endregion

    }
}
