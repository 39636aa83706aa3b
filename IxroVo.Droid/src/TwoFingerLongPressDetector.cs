/*
 * Detects a two-finger long press from the touch events passed to HandleEvent. When the second
 * finger goes down it records both pointers' start positions. It resets if either finger moves
 * more than 15 density-scaled units on either axis or a finger lifts. It runs the action once the
 * hold passes the system long-press timeout. State carries over between calls, so one gesture's
 * events must arrive in order.
 */
using System;

using Android.Views;

namespace IxroVo.Droid
{
    public class TwoFingerLongPressDetector
    {
        /// <summary>
        /// Screen density scale, which turns the 15-unit movement limit into pixels.
        /// </summary>
        readonly float _density;
        readonly Action _action;
        long _startDownTime;
        /// <summary>
        /// DownTime of the tracked gesture; Reset leaves it, so later events of the same gesture
        /// are still matched.
        /// </summary>
        long _gestureDownTime;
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
            if ( motionEvent.PointerCount != 2 )
            {
                return;
            }

            // A gesture whose DownTime differs from the recorded gesture's DownTime is treated as
            // a new gesture, so the state is reset.
            if ( _gestureDownTime != motionEvent.DownTime )
            {
                Reset();
            }

            MotionEvent.PointerCoords pc = new MotionEvent.PointerCoords();

            if ( _startCoordinates == null )
            {
                // Tracking starts only on the second finger's down event; other events are ignored
                // until then.
                if ( motionEvent.Action == MotionEventActions.Pointer2Down )
                {
                    _gestureDownTime = motionEvent.DownTime;
                    _startDownTime = motionEvent.EventTime;
                    _startCoordinates = new Tuple<float, float>[2];
                    for ( int i = 0; i < 2; i++ )
                    {
                        motionEvent.GetPointerCoords( i, pc );
                        _startCoordinates[i] = new Tuple<float, float>( pc.X, pc.Y );
                    }
                }
                return;
            }

            // A lifted finger ends the gesture, so a finger put down again starts a new hold.
            if ( motionEvent.ActionMasked == MotionEventActions.Cancel || motionEvent.ActionMasked == MotionEventActions.PointerUp )
            {
                Reset();
                return;
            }

            // For example, density 2.0 gives a limit of 30 pixels per axis for each finger.
            float maxDistance = 15 * _density;
            for ( int i = 0; i < motionEvent.PointerCount; i++ )
            {
                motionEvent.GetPointerCoords( i, pc );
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

            // The timeout is checked only when an event arrives. Reset afterwards keeps one hold
            // from firing twice.
            if ( motionEvent.EventTime - _startDownTime > ViewConfiguration.LongPressTimeout )
            {
                _action();
                Reset();
            }
        }
    }
}
