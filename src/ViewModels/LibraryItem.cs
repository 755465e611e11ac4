/*
 * Plain data holder for one library entry: ID, CID, title, thumbnail string, integer status, date,
 * and the WPF alignment and stretch settings for its thumbnail.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Wpf.ViewModels
{
    public class LibraryItem
    {
        public string ID { get; set; }
        public string CID { get; set; }
        public string Title { get; set; }
        public string Thumbnail { get; set; }
        public int Status { get; set; }
        public DateTime Date { get; set; }
        public HorizontalAlignment ThumbnailAlignment { get; set; }
        public Stretch ThumbnailStretch { get; set; }
    }
}
