using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;

using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using static Microsoft.Maui.Controls.Platform.Compatibility.ShellFlyoutTemplatedContentRenderer;

namespace IxroVo.Handlers
{
    /// <summary>
    /// Renders a PersonPicker control.
    /// </summary>
    public class PersonPickerHandler : ViewHandler<Cms.PersonPicker, Android.Views.View>
    {
        #region Properties

        /// <summary>
        /// The View Mapper to use with this handler.
        /// </summary>
        public static PropertyMapper<Cms.PersonPicker, PersonPickerHandler> PersonPickerMapper = new PropertyMapper<Cms.PersonPicker, PersonPickerHandler>(ViewHandler.ViewMapper)
        {
            [nameof( Cms.PersonPicker.TextColor )] = MapTextColor,
            [nameof( Cms.PersonPicker.Placeholder )] = MapPlaceholder,
            [nameof( Cms.PersonPicker.PlaceholderColor )] = MapPlaceholder,
            [nameof( Cms.PersonPicker.PersonSelectedCommand )] = MapPersonSelectedCommand,
            [nameof( Cms.PersonPicker.SelectedPerson )] = MapSelectedPerson,
            [nameof( Cms.PersonPicker.FontSize )] = MapFont,
            [nameof( Cms.PersonPicker.FontAttributes )] = MapFont,
            [nameof( Cms.PersonPicker.FontFamily )] = MapFont,
        };

        /// <summary>
        /// A container for holding our right and left item content.
        /// </summary>
        private LinearLayout _container;

        /// <summary>
        /// Item to the left of the main content.
        /// </summary>
        private Android.Views.View _leftContent;

        /// <summary>
        /// Width of the drawable for the arrow when displaying picker options.
        /// </summary>
        private float _arrowDrawableWidth;

        #endregion

        #region ViewHandler

        /// <summary>
        /// Called when the view is in need of being rendered.
        /// </summary>
        /// <returns>The Android.Views.View of the platform handler.</returns>
        protected override Android.Views.View CreatePlatformView()
        {
            var context = MauiContext.Context;

            /*
                 We need a horizontal layout to hold our left icon and
                 right arrow picker. We can't use a grid, and we can't set
                 a layout on the Platform view.
                */
            _container = new LinearLayout( context ) { Orientation = Android.Widget.Orientation.Horizontal, LayoutParameters = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent ) };

            // The left view is inserted at index 0 before the text view is added, so when left
            // content exists the text view ends up at child index 1, which is where
            // GetBaseTextView looks for it.
            UpdateLeftView();

            // The text view is disabled so it does not take the touch; taps fall to the container,
            // where the touch listener from MapPersonSelectedCommand is set.
            var basicTextView = new AppCompatTextView( context )
            {
                LayoutParameters = new LinearLayout.LayoutParams( ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, 1 ),
                Enabled = false
            };
            basicTextView.SetBackgroundColor( Android.Graphics.Color.Transparent );

            // Appended last, so its index is 1 only when a left view was added first; with no left
            // content it sits at index 0.
            _container.AddView( basicTextView );

            // This reads the text color through GetBaseTextView when TextColor is null, so it runs
            // after the text view is added.
            UpdateRightView();
            // The right padding is derived from the arrow width measured by UpdateRightView, so
            // this must run after that call; with a 24 pixel arrow the right padding is 40.
            UpdatePadding( basicTextView );

            return _container;
        }

        /// <summary>
        /// Constructor for a PersonPickerHandler class.
        /// </summary>
        public PersonPickerHandler() : base( PersonPickerMapper, ViewCommandMapper )
        {

        }

        #endregion

        #region Property Mappers

        private static void MapTextColor( PersonPickerHandler handler, Cms.PersonPicker picker )
        {
            if ( picker.TextColor is not null )
            {
                ( ( Android.Widget.TextView ) handler.GetBaseTextView() ).SetTextColor( picker.TextColor.ToPlatform() );
            }
        }

        private static void MapPlaceholder( PersonPickerHandler handler, Cms.PersonPicker picker )
        {
            if ( picker.Placeholder.IsNotNullOrWhiteSpace() )
            {
                ( ( Android.Widget.TextView ) handler.GetBaseTextView() ).Hint = picker.Placeholder;
            }
        }

        private static void MapPersonSelectedCommand( PersonPickerHandler handler, Cms.PersonPicker picker )
        {
            // The listener is replaced each time the command is remapped; only one touch listener
            // is kept per view.
            handler.PlatformView.SetOnTouchListener( new PersonPickerTouchListener( handler ) );
        }

        private class PersonPickerTouchListener : Java.Lang.Object, Android.Views.View.IOnTouchListener
        {
            private PersonPickerHandler _handler;
            public PersonPickerTouchListener( PersonPickerHandler handler )
            {
                _handler = handler;
            }

            public bool OnTouch( Android.Views.View v, MotionEvent e )
            {
                // The command runs on finger up only, once per tap, not on down or move.
                if (e.Action == MotionEventActions.Up)
                {
                    // This assumes PersonSelectedCommand is set; CanExecute is called on it
                    // without a null check.
                    if ( _handler.VirtualView.PersonSelectedCommand.CanExecute( null ) )
                    {
                        // Execution is queued on the view's dispatcher, so the touch callback
                        // returns before the command finishes.
                        _handler.VirtualView.Dispatcher.Dispatch( async () => await _handler.VirtualView.PersonSelectedCommand.ExecuteAsync( null ) );
                    }
                }

                // Returning true consumes every touch event, so the view's own click and
                // long-press handling never sees them.
                return true;
            }
        }

        /// <summary>
        /// A null SelectedPerson clears the text, which lets the placeholder hint show again.
        /// </summary>
        private static void MapSelectedPerson( PersonPickerHandler handler, Cms.PersonPicker picker )
        {
            ( ( Android.Widget.TextView ) handler.GetBaseTextView() ).Text = picker.SelectedPerson?.FullName;
        }

        private static void MapFont( PersonPickerHandler handler, Cms.PersonPicker picker )
        {
            Typeface typeface;
            var personPicker = handler.VirtualView;
            // With no family and no attributes the platform default typeface is used and the font
            // manager is not resolved.
            if ( personPicker.FontFamily == null && personPicker.FontAttributes == FontAttributes.None )
            {
                typeface = Typeface.Default;
            }
            else
            {
                var fontManager = handler.MauiContext.Services.GetRequiredService<Microsoft.Maui.IFontManager>();
                typeface = personPicker.ToFont().ToTypeface( fontManager );
            }

            var baseTextView = handler.GetBaseTextView();
            baseTextView.Typeface = typeface;
            // Font size is applied in scaled pixels, so it follows the user's system font scale.
            baseTextView.SetTextSize( Android.Util.ComplexUnitType.Sp, ( float ) personPicker.FontSize );
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called to update the content for the Left items.
        /// </summary>
        private void UpdateLeftView()
        {
            if ( VirtualView.LeftItemContent is not null )
            {
                // The converted left view has its background cleared so the container's arrow
                // background shows behind it.
                _leftContent = VirtualView.LeftItemContent.ToPlatform( this.MauiContext );
                _leftContent.Background = null;
                _leftContent.SetBackgroundColor( Android.Graphics.Color.Transparent );

                _container.AddView( _leftContent, 0 );
            }
        }

        /// <summary>
        /// Called to update the content for the Right items.
        /// </summary>
        private void UpdateRightView()
        {
            // Since our picker IS the base view, we need to color it's background.
            var drawable = GetArrowDrawable();

            // The arrow is drawn as the container background, right-aligned and vertically
            // centered, because the picker has no separate view for it.
            _container.Background = drawable;
        }

        /// <summary>
        /// Updates the views internal padding to accomodate the arrow icon.
        /// </summary>
        /// <param name="platformView"></param>
        private void UpdatePadding( Android.Views.View platformView )
        {
            // Left padding 12 and right padding of arrow width plus 16 keep text from running
            // under the arrow; values are raw pixels, not density scaled.
            platformView.SetPadding( 12, 0, ( int ) ( _arrowDrawableWidth + 16 ), 0 );
        }

        /// <summary>
        /// Gets a drawable for the 'arrow' that is displayed on the right side of the picker.
        /// </summary>
        /// <returns></returns>
        private Android.Graphics.Drawables.Drawable GetArrowDrawable()
        {
            // With no TextColor set, the arrow takes the text view's current color so it matches
            // the text.
            var textColor = VirtualView.TextColor == null ? new Android.Graphics.Color( GetBaseTextView().CurrentTextColor ) : VirtualView.TextColor.ToPlatform();
            var drawable = new Android.Graphics.Drawables.BitmapDrawable( Context.Resources, Droid.PickerArrow.GetArrowBitmap( textColor ) )
            {
                Gravity = GravityFlags.Right | GravityFlags.CenterVertical
            };
            // The measured width is stored for UpdatePadding, so this must run before padding is
            // applied.
            _arrowDrawableWidth = drawable.IntrinsicWidth;

            return drawable;
        }

        /// <summary>
        /// Gets our primary text view.
        /// </summary>
        /// <returns></returns>
        private AndroidX.AppCompat.Widget.AppCompatTextView GetBaseTextView()
        {
            // The text view is at index 1 when left content is present; otherwise it is at index 0.
            return _container.GetChildAt( _leftContent is not null ? 1 : 0 ) as AppCompatTextView;
        }

        #endregion
    }
}
