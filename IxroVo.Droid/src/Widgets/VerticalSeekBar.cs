/*
 * Turns a standard SeekBar upright. It swaps width and height when the bar is measured and sized,
 * and rotates the canvas by -90 degrees before the base drawing. It replaces the base touch
 * handling with its own mapping from the touch's vertical position to progress, where the top is
 * Max and the bottom is 0. The change listener is kept so that touch tracking can report start,
 * change and stop events itself.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace IxroVo.Droid.Widgets
{
    /// <summary>
    /// A seekbar that is rotated vertically. 
    /// </summary>
    public class VerticalSeekBar : SeekBar
    {
        #region Fields

        /// <summary>
        /// Kept because OnTouchEvent bypasses the base touch handling and has to call the listener
        /// directly.
        /// </summary>
        private SeekBar.IOnSeekBarChangeListener _onSeekBarChangeListener;

        public override int Progress
        {
            get => base.Progress;
            set
            {
                base.Progress = value;
                // Re-running the size handling with the current dimensions makes the base bar lay
                // itself out again for the new value, using the swapped sizes.
                OnSizeChanged( Width, Height, 0, 0 );
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the new VerticalSeekbar.
        /// </summary>
        /// <param name="context"></param>
        public VerticalSeekBar( Context context )
            : base( context )
        {
        }

        #endregion

        #region SeekBar

        protected override void OnSizeChanged( int w, int h, int oldw, int oldh )
        {
            // Width and height are swapped, so the base bar lays its track out along the view's
            // height.
            base.OnSizeChanged( h, w, oldh, oldw );
        }

        protected override void OnMeasure( int widthMeasureSpec, int heightMeasureSpec )
        {
            base.OnMeasure( heightMeasureSpec, widthMeasureSpec );
            // The base measures with the specs swapped, and its measured height and width are
            // reported back as this view's width and height.
            SetMeasuredDimension( base.MeasuredHeight, base.MeasuredWidth );
        }

        protected override void OnDraw( Canvas canvas )
        {
            // Rotating by -90 degrees and then shifting by -Height puts the base's horizontal
            // drawing into the vertical view, with the start of the track at the bottom.
            canvas.Rotate( -90 );
            canvas.Translate( -Height, 0 );
            base.OnDraw( canvas );
        }

        public override void SetOnSeekBarChangeListener( SeekBar.IOnSeekBarChangeListener l )
        {
            base.SetOnSeekBarChangeListener( l );
            // The listener is stored as well as passed to the base, because the touch handling
            // below reports to it directly.
            _onSeekBarChangeListener = l;
        }

        public override bool OnTouchEvent( MotionEvent e )
        {
            if ( !Enabled )
            {
                return false;
            }

            switch ( e.Action )
            {
                case MotionEventActions.Down:
                    Pressed = true;
                    _onSeekBarChangeListener?.OnStartTrackingTouch( this );
                    break;
                case MotionEventActions.Move:
                    // y is the touch position measured from the thumb's centre, and height is the
                    // distance the thumb can travel.
                    var y = e.GetY() - Thumb.IntrinsicHeight / 2;
                    var height = Height - Thumb.IntrinsicHeight;
                    // Example: with Height 400, thumb height 40, Max 100 and a touch at 110, y is
                    // 90 and height is 360. Progress is then 100 - (100 × 90 / 360) = 100 - 25 =
                    // 75.
                    Progress = Max - (int)( ( ( Max * y ) / height ) );
                    OnSizeChanged( Width, Height, 0, 0 );
                    _onSeekBarChangeListener?.OnProgressChanged( this, Progress, true );
                    break;
                case MotionEventActions.Up:
                    Pressed = false;
                    _onSeekBarChangeListener?.OnStopTrackingTouch( this );
                    break;
                case MotionEventActions.Cancel:
                    Pressed = false;
                    _onSeekBarChangeListener?.OnStopTrackingTouch( this );
                    break;
            }

            // While enabled, every event is reported as handled, so the base SeekBar never sees
            // these touches. A disabled bar returns false above, so its touches are not consumed.
            return true;
        }
        #endregion
    }
}
