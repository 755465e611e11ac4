/*
 * Routed event arguments that carry a selected newspaper's Cid string along with the routed event
 * being raised.
 */
using System.Windows;

namespace Wpf.ImageWall
{
    public class NewspaperSelectedEventArgs : RoutedEventArgs
    {
        public string Cid { get; private set; }

        public NewspaperSelectedEventArgs(RoutedEvent type, string cid)
        {
            RoutedEvent = type;
            Cid = cid;
        }
    }
}
