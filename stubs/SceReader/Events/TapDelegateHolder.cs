// Stand-in for the Microsoft.SceReader framework: handler types of the tapping events.
using System.Windows;

namespace Microsoft.SceReader.Events
{
    public static class TapDelegateHolder
    {
        public delegate void TapEventHandler(object sender, TapEventArgs e);
        public delegate void DoubleTapEventHandler(object sender, DoubleTapEventArgs e);
        public delegate void SwipeEventHandler(object sender, SwipeEventArgs e);
        public delegate void InertiaEventHandler(object sender, InertiaEventArgs e);
        public delegate void CompletedEventHandler(object sender, CompletedEventArgs e);
        public delegate void DoubleClickEventHandler(object sender, RoutedEventArgs e);
        public delegate void ClickEventHandler(object sender, RoutedEventArgs e);
    }
}
