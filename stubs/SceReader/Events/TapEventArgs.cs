// Stand-in for the Microsoft.SceReader framework: arguments of the tapping events.
using System.Windows;
using System.Windows.Input;

namespace Microsoft.SceReader.Events
{
    public class TapEventArgs : RoutedEventArgs
    {
        public TapEventArgs(RoutedEvent routedEvent, Point position) : base(routedEvent)
        {
            Position = position;
        }

        public Point Position { get; }
    }

    public class DoubleTapEventArgs : RoutedEventArgs
    {
        public DoubleTapEventArgs(RoutedEvent routedEvent, Point position) : base(routedEvent)
        {
            Position = position;
        }

        public Point Position { get; }
    }

    /// <summary>
    /// One step of a drag.
    /// </summary>
    public class SwipeEventArgs : RoutedEventArgs
    {
        public SwipeEventArgs(RoutedEvent routedEvent, ManipulationDelta delta) : base(routedEvent)
        {
            Delta = delta;
        }

        public ManipulationDelta Delta { get; }
    }

    /// <summary>
    /// A drag released while moving fast; TotalManipulation is the whole drag.
    /// </summary>
    public class InertiaEventArgs : RoutedEventArgs
    {
        public InertiaEventArgs(RoutedEvent routedEvent, ManipulationDelta totalManipulation) : base(routedEvent)
        {
            TotalManipulation = totalManipulation;
        }

        public ManipulationDelta TotalManipulation { get; }
    }

    /// <summary>
    /// A drag released at rest; TotalManipulation is the whole drag.
    /// </summary>
    public class CompletedEventArgs : RoutedEventArgs
    {
        public CompletedEventArgs(RoutedEvent routedEvent, ManipulationDelta totalManipulation) : base(routedEvent)
        {
            TotalManipulation = totalManipulation;
        }

        public ManipulationDelta TotalManipulation { get; }
    }
}
