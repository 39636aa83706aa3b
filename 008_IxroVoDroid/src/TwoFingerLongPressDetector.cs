using System;

using Android.Views;

namespace IxroVo.Droid
{
    /// <summary>
    /// Calls the action once when two fingers stay down, each within 15 dp of where it started, for
    /// longer than the system long-press timeout.
    /// </summary>
    public class TwoFingerLongPressDetector
    {
        readonly float _density;
        readonly Action _action;
        long _startDownTime;
        Tuple<float, float>[] _startCoordinates;

        public TwoFingerLongPressDetector( float density, Action action )
        {
            _density = density;
            _action = action;
        }

        void Reset()
        {
            _startDownTime = 0;
            _startCoordinates = null;
        }

        public void HandleEvent( MotionEvent motionEvent )
        {
            // Only events with exactly two pointers are considered, so lifting either finger stops
            // tracking until the next two-finger event.
            if ( motionEvent.PointerCount != 2 )
            {
                return;
            }

            // A gesture whose DownTime is more than 1500 ms away from the recorded start is
            // treated as a new gesture. For example, a start at 1000 and an event with DownTime
            // 3000 differ by 2000, so the state is reset.
            if ( Math.Abs( _startDownTime - motionEvent.DownTime ) > 1500 )
            {
                Reset();
            }

            MotionEvent.PointerCoords pc = new MotionEvent.PointerCoords();

            if ( _startCoordinates == null )
            {
                // Tracking begins only on the second finger's down event; the positions of both
                // pointers then become the reference points.
                if ( motionEvent.Action == MotionEventActions.Pointer2Down )
                {
                    _startDownTime = motionEvent.DownTime;
                    _startCoordinates = new Tuple<float, float>[2];
                    for ( int i = 0; i < 2; i++ )
                    {
                        motionEvent.GetPointerCoords( i, pc );
                        _startCoordinates[i] = new Tuple<float, float>( pc.X, pc.Y );
                    }
                }
                return;
            }

            if ( motionEvent.Action == MotionEventActions.Cancel )
            {
                Reset();
                return;
            }

            // The allowed movement scales with display density; for example, density 2.75 gives
            // 41.25 px.
            float maxDistance = 15 * _density;
            for ( int i = 0; i < motionEvent.PointerCount; i++ )
            {
                motionEvent.GetPointerCoords( i, pc );
                // Pointers are matched to the start positions by index, which assumes the index
                // order stays the same for the whole gesture.
                if ( Math.Abs( pc.X - _startCoordinates[i].Item1 ) > maxDistance )
                {
                    Reset();
                    return;
                }
                if ( Math.Abs( pc.Y - _startCoordinates[i].Item2 ) > maxDistance )
                {
                    Reset();
                    return;
                }
            }

            if ( motionEvent.EventTime - _startDownTime > ViewConfiguration.LongPressTimeout )
            {
                _action();
                // The state is cleared after firing, so holding longer does not fire the action
                // again for the same gesture.
                Reset();
            }
        }
    }
}
