using System;
using System.Collections.Generic;
using System.Linq;
using Wpf.Interop;

namespace Wpf.ViewModels
{
    /// <summary>
    /// The host's library of downloaded issues, as read through the adapter at the last
    /// ReloadLibrary.
    /// </summary>
    public class MyLibrary
    {
        private readonly AlvaLinAdapter _adapter;
        private MyLibraryItem[] _items = new MyLibraryItem[0];

        public MyLibrary(AlvaLinAdapter adapter)
        {
            _adapter = adapter;
        }

        /// <summary>
        /// In the host's order, which lists the latest download first.
        /// </summary>
        public IEnumerable<MyLibraryItem> Items
        {
            get { return _items; }
        }

        public void ReloadLibrary()
        {
            _items = _adapter.GetLibraryItems();
        }

        /// <summary>
        /// The issue of the title with the newest issue date, or null when the library holds none.
        /// scid is compared in the zero-padded form MyLibraryVM gives its items, e.g. "0007".
        /// </summary>
        public MyLibraryItem? GetLatestIssue(string scid)
        {
            return _items.Where(item => $"{item.CID:0000}" == scid)
                         .OrderByDescending(item => new DateTime((int)item.Year, item.Month, item.Day))
                         .Cast<MyLibraryItem?>()
                         .FirstOrDefault();
        }
    }
}
