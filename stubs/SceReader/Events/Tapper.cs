// Stand-in for the Microsoft.SceReader framework: turns mouse input on a tapping surface into the target's Tap, DoubleTap, Swipe, Inertia and Completed events.
using System;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.SceReader.Events
{
    public class Tapper
    {
        // A drag released within ReleaseWindow ms of a move faster than InertiaSpeed (units per
        // ms) ends with Inertia; otherwise it ends with Completed.
        private const double InertiaSpeed = 1.0;
        private const int ReleaseWindow = 100;

        private readonly UIElement _surface;
        private readonly ITappable _target;
        private bool _pressed;
        private bool _swiping;
        private Point _start;
        private Point _last;
        private int _lastTime;
        private double _speed;

        public Tapper(UIElement tappingSurface, ITappable target)
        {
            _surface = tappingSurface;
            _target = target;
        }

        public void Initialize()
        {
            _surface.MouseLeftButtonDown += SurfaceMouseDown;
            _surface.MouseMove += SurfaceMouseMove;
            _surface.MouseLeftButtonUp += SurfaceMouseUp;
        }

        private void SurfaceMouseDown(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(_surface);
            if (e.ClickCount == 2)
            {
                Raise(new DoubleTapEventArgs(_target.NonStaticDoubleTapEvent, position));
                return;
            }
            _pressed = true;
            _swiping = false;
            _start = _last = position;
            _lastTime = e.Timestamp;
            _speed = 0;
            _surface.CaptureMouse();
        }

        private void SurfaceMouseMove(object sender, MouseEventArgs e)
        {
            if (!_pressed)
            {
                return;
            }
            var position = e.GetPosition(_surface);
            if (!_swiping && Math.Abs(position.X - _start.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(position.Y - _start.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }
            _swiping = true;
            var step = position - _last;
            _speed = step.Length / Math.Max(1, e.Timestamp - _lastTime);
            _last = position;
            _lastTime = e.Timestamp;
            Raise(new SwipeEventArgs(_target.NonStaticSwipeEvent, Delta(step)));
        }

        private void SurfaceMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_pressed)
            {
                return;
            }
            _pressed = false;
            _surface.ReleaseMouseCapture();
            if (!_swiping)
            {
                Raise(new TapEventArgs(_target.NonStaticTapEvent, _start));
                return;
            }
            var total = Delta(e.GetPosition(_surface) - _start);
            if (_speed > InertiaSpeed && e.Timestamp - _lastTime < ReleaseWindow)
            {
                Raise(new InertiaEventArgs(_target.NonStaticInertiaEvent, total));
            }
            else
            {
                Raise(new CompletedEventArgs(_target.NonStaticCompletedEvent, total));
            }
        }

        private static ManipulationDelta Delta(Vector translation)
        {
            return new ManipulationDelta(translation, 0, new Vector(1, 1), new Vector());
        }

        private void Raise(RoutedEventArgs args)
        {
            ((UIElement)_target).RaiseEvent(args);
        }
    }
}
