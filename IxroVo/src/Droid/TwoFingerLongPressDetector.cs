using Android.Views;
using System;

namespace IxroVo.Droid
{
    /// <summary>
    /// Is a simple detector that tracks two finger long touches.
    ///
    /// USAGE:
    ///
    /// 1) Include the detector on your utility class.
    ///
    ///    private TwoFingerLongPressDetector _twoFingerLongPressDetector;
    ///
    /// 2) Instantiate the detector as return your action.
    ///
    ///    _twoFingerLongPressDetector = new TwoFingerLongPressDetector( density, () => { Console.WriteLine( "Yah" ); } );
    ///
    /// 3) Override OnTouchEvent on your activity
    ///
    ///    public override bool OnTouchEvent( MotionEvent ev )
    ///    {
    ///        _twoFingerLongPressDetector.HandleEvent( ev );
    ///        return base.DispatchTouchEvent( ev );
    ///    }
    ///
    /// Your action will now fire on the utility thread whenever the user performs a 2 point long press anywhere on the screen.
    /// </summary>
    public class TwoFingerLongPressDetector
    {
        /// <summary>
        /// Screen density is used to turn the 15 dp movement limit into pixels.
        /// </summary>
        readonly float _density;
        readonly Action _action;
        // time when the multi-touch event started
        long _startDownTime = 0;
        // down time of the first finger, which identifies the gesture
        long _gestureDownTime = 0;
        // coordinates of each finger on screen when event started
        Tuple<float, float>[] _startCoordinates = null;

        public TwoFingerLongPressDetector( float density, Action action )
        {
            this._density = density;
            this._action = action;
        }

        private void Reset()
        {
            _startDownTime = 0;
            _startCoordinates = null;
        }

        /// <summary>
        /// Fires the action when two fingers stay within the slop from their start points for
        /// longer than the system long-press timeout. Events with any other pointer count are
        /// ignored.
        /// </summary>
        public void HandleEvent( MotionEvent motionEvent )
        {
            if ( motionEvent.PointerCount != 2 )
            {
                // Not 2 pointer event - abort
                return;
            }

            // A gesture whose down time is more than 1500 ms from the stored one is treated as
            // new.
            if ( System.Math.Abs( _gestureDownTime - motionEvent.DownTime ) > 1500 )
            {
                // Every time a 2 pointer event is occurred, this will ensure a fresh timing check
                Reset();
            }

            MotionEvent.PointerCoords pointerCoords = new MotionEvent.PointerCoords();

            if ( _startCoordinates == null )
            {
                // Began 2 point event - initialize the coordinates of each pointer
                if ( motionEvent.Action == MotionEventActions.Pointer2Down )
                {
                    // The hold is timed from the second finger's down event.
                    _gestureDownTime = motionEvent.DownTime;
                    _startDownTime = motionEvent.EventTime;
                    // Start points are indexed by pointer index, and the later check compares
                    // against them by that same index.
                    _startCoordinates = new Tuple<float, float>[motionEvent.PointerCount];

                    // Obtain each pointer's x and y and store it in the array
                    for ( int i = 0; i < motionEvent.PointerCount; i++ )
                    {
                        motionEvent.GetPointerCoords( i, pointerCoords );
                        _startCoordinates[i] = new Tuple<float, float>( pointerCoords.X, pointerCoords.Y );
                    }
                }

                return;
            }
            else
            {
                // Cancel checks (e.g. the second finger is suddenly lifted)
                if ( motionEvent.ActionMasked == MotionEventActions.Cancel || motionEvent.ActionMasked == MotionEventActions.PointerUp )
                {
                    Reset();
                    return;
                }

                // Multi-touch is moving - now we check current coordinates to see if it is within the range
                // determined by the travel distance then trigger an event if both fingers are still
                float touchSlop = 15 * _density;
                for ( int i = 0; i < motionEvent.PointerCount; i++ )
                {
                    motionEvent.GetPointerCoords( i, pointerCoords );

                    // Check if the traveled distance is still in travel range
                    if ( System.Math.Abs( pointerCoords.X - _startCoordinates[i].Item1 ) > touchSlop )
                    {
                        Reset();
                        return;
                    }

                    if ( System.Math.Abs( pointerCoords.Y - _startCoordinates[i].Item2 ) > touchSlop )
                    {
                        Reset();
                        return;
                    }
                }

                // Multi-touch has only traveled within accepted range so now we fire the event if the time has elapsed
                if ( motionEvent.EventTime - _startDownTime > ViewConfiguration.LongPressTimeout )
                {
                    // Fire here
                    _action();

                    // Prepare for another long press detection
                    Reset();
                }
            }
        }
    }
}
