// Stand-in for the Microsoft.SceReader framework: a control whose tapping events a Tapper raises.
using System.Windows;

namespace Microsoft.SceReader.Events
{
    public interface ITappable
    {
        event TapDelegateHolder.TapEventHandler Tap;
        event TapDelegateHolder.DoubleTapEventHandler DoubleTap;
        event TapDelegateHolder.SwipeEventHandler Swipe;
        event TapDelegateHolder.DoubleClickEventHandler DoubleClick;
        event TapDelegateHolder.ClickEventHandler Click;
        event TapDelegateHolder.InertiaEventHandler Inertia;
        event TapDelegateHolder.CompletedEventHandler Completed;
        RoutedEvent NonStaticTapEvent { get; }
        RoutedEvent NonStaticDoubleTapEvent { get; }
        RoutedEvent NonStaticSwipeEvent { get; }
        RoutedEvent NonStaticDoubleClickEvent { get; }
        RoutedEvent NonStaticClickEvent { get; }
        RoutedEvent NonStaticInertiaEvent { get; }
        RoutedEvent NonStaticCompletedEvent { get; }
    }
}
